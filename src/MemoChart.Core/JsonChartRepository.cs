using MemoChart.Core.Serialization;

namespace MemoChart.Core;

/// <summary>Chart files as JSON: name, notes, legend actions and the painted cells.</summary>
public sealed class JsonChartRepository : IChartRepository
{
    /// <summary>A missing or unreadable file, or one with cells off the grid, loads as an empty chart.</summary>
    public Chart Load(string path)
    {
        var dto = JsonFiles.Read<ChartDto>(path);
        if (dto is null) return new Chart();
        var chart = new Chart { Name = dto.Name, Notes = dto.Notes };
        try
        {
            foreach (var action in dto.Actions) chart.Legend.Add(action);
            foreach (var cell in dto.Cells) chart.SetCell(cell.Row, cell.Col, cell.ActionId);
        }
        catch
        {
            return new Chart();
        }
        return chart;
    }

    public void Save(Chart chart, string path)
    {
        var dto = new ChartDto { Name = chart.Name, Notes = chart.Notes, Actions = chart.Legend.Actions.ToList() };
        for (var row = 0; row < 13; row++)
        for (var col = 0; col < 13; col++)
            if (chart.GetCell(row, col) is { } actionId)
                dto.Cells.Add(new CellDto(row, col, actionId));
        JsonFiles.Write(path, dto);
    }

    private sealed class ChartDto
    {
        public string Name { get; set; } = string.Empty;
        public string Notes { get; set; } = string.Empty;
        public List<LegendAction> Actions { get; set; } = new();
        public List<CellDto> Cells { get; set; } = new();
    }

    private sealed record CellDto(int Row, int Col, Guid ActionId);
}
