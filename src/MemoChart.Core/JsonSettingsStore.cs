using MemoChart.Core.Serialization;

namespace MemoChart.Core;

/// <summary>settings.json in a MemoChart folder under the user's application data folder.</summary>
public sealed class JsonSettingsStore : ISettingsStore
{
    public static string DefaultPath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MemoChart", "settings.json");

    private readonly string _path;

    /// <summary>The path is for tests; the program uses <see cref="DefaultPath"/>.</summary>
    public JsonSettingsStore(string? path = null)
    {
        _path = path ?? DefaultPath;
    }

    /// <summary>A missing or unreadable file gives default settings.</summary>
    public AppSettings Load() => JsonFiles.Read<AppSettings>(_path) ?? new AppSettings();

    public void Save(AppSettings settings) => JsonFiles.Write(_path, settings);
}
