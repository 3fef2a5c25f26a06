using MemoChart.Core.Serialization;

namespace MemoChart.Core;

/// <summary>Dropdown files as JSON: the preset paths in order.</summary>
public sealed class JsonDropdownRepository : IDropdownRepository
{
    /// <summary>A missing or unreadable file loads as an empty dropdown.</summary>
    public DropdownConfig Load(string path)
    {
        var config = new DropdownConfig();
        foreach (var presetPath in JsonFiles.Read<DropdownDto>(path)?.PresetPaths ?? [])
            config.Add(presetPath);
        return config;
    }

    public void Save(DropdownConfig config, string path) =>
        JsonFiles.Write(path, new DropdownDto { PresetPaths = config.PresetPaths.ToList() });

    private sealed class DropdownDto
    {
        public List<string> PresetPaths { get; set; } = new();
    }
}
