using System;
using System.IO;
using MemoChart.Core;

namespace MemoChart.App.Infrastructure;

internal static class SettingsMigration
{
    /// <summary>
    /// Moves a settings.json left beside the program, where an installed update replaces the files,
    /// to the store's path, unless the store has its own file already. Never throws.
    /// </summary>
    public static void TryMigrate()
    {
        try
        {
            var oldPath = Path.Combine(AppContext.BaseDirectory, "settings.json");
            var newPath = JsonSettingsStore.DefaultPath;
            if (File.Exists(newPath) || !File.Exists(oldPath)) return;
            Directory.CreateDirectory(Path.GetDirectoryName(newPath)!);
            File.Move(oldPath, newPath);
        }
        catch
        {
            // The store then loads its defaults, as on a first start.
        }
    }
}
