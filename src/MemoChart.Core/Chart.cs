namespace MemoChart.Core;

/// <summary>A 13x13 hand chart: each cell holds the id of a legend action, or null when unpainted.</summary>
public sealed class Chart
{
    private readonly Guid?[,] _cells = new Guid?[13, 13];

    public string Name { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
    public Legend Legend { get; } = new();

    public Guid? GetCell(int row, int col) => _cells[row, col];
    public void SetCell(int row, int col, Guid? actionId) => _cells[row, col] = actionId;
}
