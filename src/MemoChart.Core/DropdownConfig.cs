namespace MemoChart.Core;

/// <summary>The preset files a dropdown offers, in order.</summary>
public sealed class DropdownConfig
{
    private readonly List<string> _presetPaths = new();

    public IReadOnlyList<string> PresetPaths => _presetPaths;

    public void Add(string path) => _presetPaths.Add(path);
}
