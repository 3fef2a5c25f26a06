namespace MemoChart.Core;

/// <summary>Persists and retrieves <see cref="DropdownConfig"/> files.</summary>
public interface IDropdownRepository
{
    /// <summary>
    /// Path-based, mirroring the chart repository's contract.
    /// </summary>
    DropdownConfig Load(string path);
    void Save(DropdownConfig config, string path);
}
