namespace MemoChart.Core;

/// <summary>Grades a chart painted from memory against its reference.</summary>
public static class PaintComparison
{
    /// <summary>The cells whose action ids differ, an empty cell against a painted one included.</summary>
    public static IReadOnlySet<(int Row, int Col)> FindMismatches(Chart painted, Chart reference)
    {
        var mismatches = new HashSet<(int Row, int Col)>();
        for (var row = 0; row < 13; row++)
        for (var col = 0; col < 13; col++)
            if (painted.GetCell(row, col) != reference.GetCell(row, col))
                mismatches.Add((row, col));
        return mismatches;
    }
}
