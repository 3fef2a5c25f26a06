using MemoChart.Core;
using MemoChart.Core.Serialization;

namespace MemoChart.Core.Tests;

public sealed class ChartLogicTests
{
    [Fact]
    public void HandMatrix_LabelsPairsSuitedAndOffsuit()
    {
        Assert.Equal("AA", HandMatrix.ToLabel(0, 0));
        Assert.Equal("AKs", HandMatrix.ToLabel(0, 1));
        Assert.Equal("AKo", HandMatrix.ToLabel(1, 0));
        // Row 12 is greater than column 11: offsuit, with the column's rank first.
        Assert.Equal("32o", HandMatrix.ToLabel(12, 11));
    }

    [Fact]
    public void FindMismatches_ReportsDifferentAndMissingCells()
    {
        var raise = Guid.NewGuid();
        var call = Guid.NewGuid();
        var reference = new Chart();
        var painted = new Chart();
        // (0,0) agrees, (1,1) differs, (2,2) is reference-only and (3,3) painted-only, so three
        // mismatches.
        reference.SetCell(0, 0, raise);
        painted.SetCell(0, 0, raise);
        reference.SetCell(1, 1, raise);
        painted.SetCell(1, 1, call);
        reference.SetCell(2, 2, call);
        painted.SetCell(3, 3, call);

        Assert.Equal(new HashSet<(int, int)> { (1, 1), (2, 2), (3, 3) }, PaintComparison.FindMismatches(painted, reference));
        // Making every cell agree leaves no mismatch.
        reference.SetCell(3, 3, call);
        painted.SetCell(1, 1, raise);
        painted.SetCell(2, 2, call);
        Assert.Empty(PaintComparison.FindMismatches(painted, reference));
    }

    [Fact]
    public void QuestionQueue_AsksEachCellOncePerRound_AndRequeuesWrongOnes()
    {
        (int Row, int Col)[] cells = [(0, 0), (1, 2), (5, 5)];
        // The seed only fixes the order; the checks hold for any order.
        var queue = new QuestionQueue(cells, new Random(7));

        var first = new[] { queue.Next(), queue.Next(), queue.Next() };
        Assert.Equal(cells.OrderBy(c => c), first.OrderBy(c => c));
        var second = new[] { queue.Next(), queue.Next() };
        queue.RequeueWrong(second[0]);
        // The requeued cell goes after the round's last unasked cell.
        Assert.Equal(cells.Except(second).Single(), queue.Next());
        Assert.Equal(second[0], queue.Next());
        // The round is used up, so this starts a new shuffle.
        Assert.Contains(queue.Next(), cells);
    }

    [Fact]
    public void Legend_ReplacesAndRemovesById()
    {
        var legend = new Legend();
        var fold = new LegendAction(Guid.NewGuid(), "Fold", "#808080");
        var raise = new LegendAction(Guid.NewGuid(), "Raise", "#FF0000");
        legend.Add(fold);
        legend.Add(raise);

        // with keeps the Id, so Replace finds the original.
        legend.Replace(fold with { ColorHex = "#000000" });
        legend.Remove(raise.Id);

        // The replaced action keeps the first position.
        Assert.Equal([fold with { ColorHex = "#000000" }], legend.Actions);
    }

    [Fact]
    public void Preset_SetButtonOutsideGridThrows_AndResizedKeepsWhatFits()
    {
        var preset = new Preset(2, 2);
        var button = new ButtonDefinition("A", "#FFFFFF", null, true);
        preset.SetButton(0, 1, button);
        preset.SetButton(1, 1, button);
        Assert.Throws<ArgumentOutOfRangeException>(() => preset.SetButton(2, 0, button));
        Assert.Throws<ArgumentOutOfRangeException>(() => preset.SetButton(0, -1, button));

        // 3x2 keeps both buttons; 1x3 keeps only row 0, so (0,1) survives and (0,2) is new.
        var resized = preset.Resized(3, 2).Resized(1, 3);

        Assert.Equal((1, 3), (resized.Rows, resized.Columns));
        Assert.Equal(button, resized.GetButton(0, 1));
        Assert.Null(resized.GetButton(0, 2));
    }

    [Fact]
    public void PresetSerializer_ClampsSizeAndDropsCellsOutsideIt()
    {
        // Rows 12 clamps to 7 and cols 0 to 1; row 6 is the last row kept.
        const string json = """
            { "rows": 12, "cols": 0, "buttons": [
              { "row": 6, "col": 0, "label": "kept", "colorHex": "#000000", "isVisible": true },
              { "row": 7, "col": 0, "label": "dropped", "colorHex": "#000000", "isVisible": true } ] }
            """;

        var preset = PresetSerializer.Deserialize(json);

        Assert.Equal((7, 1), (preset.Rows, preset.Columns));
        Assert.Equal("kept", preset.GetButton(6, 0)?.Label);
        // With no buttons key the list stays empty and the size is kept.
        var withoutButtons = PresetSerializer.Deserialize("""{ "rows": 3, "cols": 2 }""");
        Assert.Equal((3, 2), (withoutButtons.Rows, withoutButtons.Columns));
    }

    [Fact]
    public void BuildExpiry_SwitchesAtSevenDaysBeforeAndOnTheDate()
    {
        // Only the offsets matter: -8 is Active, -7 and -1 FinalWeek, 0 Expired.
        var expiry = new DateOnly(2027, 2, 28);
        Assert.Equal(BuildExpiryState.Active, BuildExpiry.GetState(expiry, expiry.AddDays(-8)));
        Assert.Equal(BuildExpiryState.FinalWeek, BuildExpiry.GetState(expiry, expiry.AddDays(-7)));
        Assert.Equal(BuildExpiryState.FinalWeek, BuildExpiry.GetState(expiry, expiry.AddDays(-1)));
        Assert.Equal(BuildExpiryState.Expired, BuildExpiry.GetState(expiry, expiry));
    }

    [Fact]
    public void PathHelper_RoundTripsRelativePaths_AndKeepsEmptyOnes()
    {
        // Sibling folders, so the relative form climbs with "..".
        var baseDir = Path.Combine(Path.GetTempPath(), "presets");
        var chart = Path.Combine(Path.GetTempPath(), "charts", "btn.mcchart");

        var relative = PathHelper.ToRelativePath(chart, baseDir);

        Assert.False(Path.IsPathRooted(relative));
        Assert.Equal(chart, PathHelper.ToAbsolutePath(relative, baseDir));
        Assert.Null(PathHelper.ToRelativePath(null, baseDir));
        // Empty stays empty rather than becoming baseDir.
        Assert.Equal("", PathHelper.ToAbsolutePath("", baseDir));
    }

    [Fact]
    public void NeedsDarkText_ForLightColoursOnly()
    {
        Assert.True(ColorHelper.NeedsDarkText("#FFFFFF"));
        // Alpha is ignored; grey 128 scores exactly 128,000, the threshold.
        Assert.True(ColorHelper.NeedsDarkText("#FF808080"));
        Assert.False(ColorHelper.NeedsDarkText("#7F7F7F"));
        // Blue 128 alone scores only 14,592.
        Assert.False(ColorHelper.NeedsDarkText("#FF000080"));
        Assert.False(ColorHelper.NeedsDarkText(""));
        Assert.False(ColorHelper.NeedsDarkText("white"));
    }
}
