namespace MemoChart.Core.Serialization;

/// <summary>The JSON shape of a preset file.</summary>
public sealed class PresetDto
{
    /// <summary>
    /// Written by PresetSerializer but never read back.
    /// </summary>
    public int SchemaVersion { get; set; }
    public int Rows { get; set; }
    /// <summary>
    /// Named Cols, so the JSON key is "cols" while Preset says Columns.
    /// </summary>
    public int Cols { get; set; }
    public List<ButtonDto> Buttons { get; set; } = new();
}

public sealed class ButtonDto
{
    public int Row { get; set; }
    public int Col { get; set; }
    public bool IsVisible { get; set; }
    public string Label { get; set; } = string.Empty;
    public string ColorHex { get; set; } = string.Empty;
    /// <summary>
    /// Left out of the file when null.
    /// </summary>
    public string? LinkedChartPath { get; set; }
}
