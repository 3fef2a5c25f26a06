namespace MemoChart.Core;

/// <summary>Loads and saves the single <see cref="AppSettings"/> instance.</summary>
public interface ISettingsStore
{
    /// <summary>
    /// There is only one settings instance, so neither call takes a path.
    /// </summary>
    AppSettings Load();
    void Save(AppSettings settings);
}
