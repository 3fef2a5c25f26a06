namespace MemoChart.Core;

/// <summary>Names the hands of the 13x13 grid: pairs on the diagonal, suited above it, offsuit below.</summary>
public static class HandMatrix
{
    private static readonly string[] Ranks = ["A", "K", "Q", "J", "T", "9", "8", "7", "6", "5", "4", "3", "2"];

    public static string ToLabel(int row, int col) =>
        row == col ? Ranks[row] + Ranks[col]
        : row < col ? Ranks[row] + Ranks[col] + "s"
        : Ranks[col] + Ranks[row] + "o";
}
