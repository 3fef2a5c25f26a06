namespace MemoChart.Core;

/// <summary>Persists and retrieves <see cref="Chart"/> files.</summary>
public interface IChartRepository
{
    /// <summary>
    /// Takes a file path; behaviour for a missing file is left to the implementation.
    /// </summary>
    Chart Load(string path);
    void Save(Chart chart, string path);
}
