namespace MemoChart.Core;

/// <summary>A grid of preset buttons; a null cell has no button.</summary>
public sealed class Preset
{
    private readonly ButtonDefinition?[,] _buttons;

    public Preset(int rows, int columns)
    {
        Rows = rows;
        Columns = columns;
        _buttons = new ButtonDefinition?[rows, columns];
    }

    public int Rows { get; }
    public int Columns { get; }

    public ButtonDefinition? GetButton(int row, int col) => _buttons[row, col];

    /// <summary>Throws ArgumentOutOfRangeException for a cell outside the grid.</summary>
    public void SetButton(int row, int col, ButtonDefinition? button)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(row);
        ArgumentOutOfRangeException.ThrowIfNegative(col);
        ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(row, Rows);
        ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(col, Columns);
        _buttons[row, col] = button;
    }

    /// <summary>A new preset of the given size that keeps every button still inside it.</summary>
    public Preset Resized(int rows, int columns)
    {
        var resized = new Preset(rows, columns);
        for (var r = 0; r < Math.Min(rows, Rows); r++)
        for (var c = 0; c < Math.Min(columns, Columns); c++)
            resized._buttons[r, c] = _buttons[r, c];
        return resized;
    }
}
