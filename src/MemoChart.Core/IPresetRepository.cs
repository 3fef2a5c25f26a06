namespace MemoChart.Core;

/// <summary>Persists and retrieves <see cref="Preset"/> files.</summary>
public interface IPresetRepository
{
    /// <summary>
    /// Implementations may use PresetSerializer for the JSON format.
    /// </summary>
    Preset Load(string path);
    void Save(Preset preset, string path);
}
