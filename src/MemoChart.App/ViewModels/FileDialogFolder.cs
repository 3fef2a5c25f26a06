using System;
using System.IO;
using MemoChart.Core;

namespace MemoChart.App.ViewModels;

/// <summary>The folder file dialogs start in: the last used one, kept in the settings.</summary>
internal static class FileDialogFolder
{
    /// <summary>Falls back to Documents when no folder is saved or the saved one no longer exists.</summary>
    public static string Initial(AppSettings settings)
    {
        var dir = settings.LastUsedFolder;
        if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        return dir;
    }

    /// <summary>Saves the file's folder at once, so it is kept even if the app exits without a later save.</summary>
    public static void Remember(AppSettings settings, ISettingsStore settingsStore, string filePath)
    {
        var dir = Path.GetDirectoryName(filePath);
        if (dir is null) return;
        settings.LastUsedFolder = dir;
        settingsStore.Save(settings);
    }
}
