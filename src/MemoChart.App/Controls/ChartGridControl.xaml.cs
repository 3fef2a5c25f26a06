/*
 * Draws a 13 by 13 grid of cells coloured from a chart's legend actions, and turns left and right
 * mouse drags into paint and erase commands applied cell by cell. Setting Chart rebuilds every
 * cell item. Painting or erasing then refreshes only the touched cell, by re-reading the chart
 * after the command has run. Setting MismatchedCells switches to a reveal view that dims matching
 * cells and recolours mismatched ones from ReferenceChart, and clearing it rebuilds from Chart.
 * Measuring fits a square grid, plus a fixed header allowance, into the available space.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MemoChart.Core;

namespace MemoChart.App.Controls;

public partial class ChartGridControl : UserControl
{
    /// <summary>
    /// Each new chart rebuilds every cell from scratch, and a null chart clears the grid.
    /// </summary>
    public static readonly DependencyProperty ChartProperty =
        DependencyProperty.Register(nameof(Chart), typeof(Chart), typeof(ChartGridControl),
            new PropertyMetadata(null, (d, e) => ((ChartGridControl)d).BuildCells((Chart)e.NewValue)));

    public static readonly DependencyProperty CellSizeProperty =
        DependencyProperty.Register(nameof(CellSize), typeof(double), typeof(ChartGridControl), new PropertyMetadata(36.0));

    public static readonly DependencyProperty PaintCellCommandProperty =
        DependencyProperty.Register(nameof(PaintCellCommand), typeof(ICommand), typeof(ChartGridControl));

    public static readonly DependencyProperty EraseCellCommandProperty =
        DependencyProperty.Register(nameof(EraseCellCommand), typeof(ICommand), typeof(ChartGridControl));

    public static readonly DependencyProperty ReferenceChartProperty =
        DependencyProperty.Register(nameof(ReferenceChart), typeof(Chart), typeof(ChartGridControl));

    /// <summary>
    /// Assigning a set recolours the current cells for review, and assigning null restores the
    /// chart's own colours through a full rebuild.
    /// </summary>
    public static readonly DependencyProperty MismatchedCellsProperty =
        DependencyProperty.Register(nameof(MismatchedCells), typeof(IReadOnlySet<(int Row, int Col)>), typeof(ChartGridControl),
            new PropertyMetadata(null, (d, e) => ((ChartGridControl)d).ApplyReveal((IReadOnlySet<(int, int)>?)e.NewValue)));

    /// <summary>
    /// Only read when the measure height is infinite, so a change has to trigger a new measure
    /// pass.
    /// </summary>
    public static readonly DependencyProperty ViewportHeightProperty =
        DependencyProperty.Register(nameof(ViewportHeight), typeof(double), typeof(ChartGridControl),
            new PropertyMetadata(0.0, (d, _) => ((ChartGridControl)d).InvalidateMeasure()));

    public Chart? Chart
    {
        get => (Chart?)GetValue(ChartProperty);
        set => SetValue(ChartProperty, value);
    }
    public double CellSize { get => (double)GetValue(CellSizeProperty); set => SetValue(CellSizeProperty, value); }
    public ICommand? PaintCellCommand { get => (ICommand?)GetValue(PaintCellCommandProperty); set => SetValue(PaintCellCommandProperty, value); }
    public ICommand? EraseCellCommand { get => (ICommand?)GetValue(EraseCellCommandProperty); set => SetValue(EraseCellCommandProperty, value); }
    public Chart? ReferenceChart { get => (Chart?)GetValue(ReferenceChartProperty); set => SetValue(ReferenceChartProperty, value); }
    public IReadOnlySet<(int Row, int Col)>? MismatchedCells { get => (IReadOnlySet<(int, int)>?)GetValue(MismatchedCellsProperty); set => SetValue(MismatchedCellsProperty, value); }
    public double ViewportHeight { get => (double)GetValue(ViewportHeightProperty); set => SetValue(ViewportHeightProperty, value); }

    public static readonly DependencyProperty LabelFontSizeProperty =
        DependencyProperty.Register(nameof(LabelFontSize), typeof(double), typeof(ChartGridControl), new PropertyMetadata(11.0));

    public double LabelFontSize { get => (double)GetValue(LabelFontSizeProperty); set => SetValue(LabelFontSizeProperty, value); }

    /// <summary>
    /// Both header lists use these labels, so index i labels row i and column i alike.
    /// </summary>
    private static readonly string[] Ranks = ["A", "K", "Q", "J", "T", "9", "8", "7", "6", "5", "4", "3", "2"];
    private static readonly SolidColorBrush DarkTextBrush = BrushFromHex("#15181D");
    private static readonly SolidColorBrush LightTextBrush = BrushFromHex("#E6E8EC");
    private const double HeaderSize = 20;
    private const double MinCellSize = 24;

    /// <summary>
    /// Side length of one cell, computed during measure and never below MinCellSize.
    /// </summary>
    private double _actualCellSize = MinCellSize;
    /// <summary>
    /// Row-major list of 169 items, so cell (r, c) sits at index r * 13 + c; it is null while no
    /// chart is set.
    /// </summary>
    private List<CellItem>? _cells;
    private DragMode _dragMode = DragMode.None;
    /// <summary>
    /// Last cell handled in the current drag, used as the start of the line filled on the next
    /// move.
    /// </summary>
    private (int Row, int Col) _lastDragCell;

    public ChartGridControl()
    {
        InitializeComponent();
        ColHeaders.ItemsSource = Ranks;
        RowHeaders.ItemsSource = Ranks;
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        // Before the template parts exist there is nothing to size.
        if (LayoutRoot is null) return base.MeasureOverride(availableSize);
        var width = availableSize.Width is double w && double.IsInfinity(w) ? 0 : availableSize.Width;
        var height = availableSize.Height is double h && double.IsInfinity(h) ? ViewportHeight : availableSize.Height;
        // An infinite width counts as zero and an infinite height falls back to ViewportHeight;
        // when both sides are positive the smaller one wins.
        var available = width > 0 && height > 0 ? Math.Min(width, height) : Math.Max(width, height);
        // Example: 800 by 900 gives 800 available, a cell of (800 - 20) / 13 = 60, a font of
        // Math.Round(18) = 18 and a square of 60 * 13 + 20 = 800. Below 332 available pixels the
        // cell is clamped to 24, so the square is larger than the space.
        _actualCellSize = Math.Max(MinCellSize, available > 0 ? (available - HeaderSize) / 13.0 : MinCellSize);
        LabelFontSize = Math.Max(11, Math.Round(_actualCellSize * 0.30));
        var squareSize = _actualCellSize * 13 + HeaderSize;
        LayoutRoot.Width = squareSize;
        LayoutRoot.Height = squareSize;
        return base.MeasureOverride(availableSize);
    }

    private void BuildCells(Chart? chart)
    {
        if (chart is null)
        {
            _cells = null;
            CellsGrid.ItemsSource = null;
            return;
        }
        // Actions are looked up by Id, and duplicate Ids in the legend make ToDictionary throw.
        var actionMap = chart.Legend.Actions.ToDictionary(a => a.Id);
        List<CellItem> cells = new(169);
        for (var row = 0; row < 13; row++)
        for (var col = 0; col < 13; col++)
        {
            var actionId = chart.GetCell(row, col);
            // A cell whose Id is missing from the legend is shown as empty, just like an unset
            // cell.
            LegendAction? action = actionId is not null && actionMap.TryGetValue(actionId.Value, out var a) ? a : null;
            var cell = new CellItem
            {
                Label = HandMatrix.ToLabel(row, col),
                IsEmpty = action is null,
                Row = row,
                Col = col,
            };
            // Empty cells keep whatever Fill and TextForeground a new item starts with.
            if (action is not null)
            {
                cell.Fill = BrushFromHex(action.ColorHex);
                cell.TextForeground = ColorHelper.NeedsDarkText(action.ColorHex) ? DarkTextBrush : LightTextBrush;
            }
            cells.Add(cell);
        }
        _cells = cells;
        CellsGrid.ItemsSource = cells;
        // Re-applied so that a reveal in progress survives a chart swap.
        if (MismatchedCells is not null) ApplyReveal(MismatchedCells);
    }

    private void ApplyReveal(IReadOnlySet<(int Row, int Col)>? mismatches)
    {
        // Nothing to mark before a chart has built the cells.
        if (_cells is null) return;
        if (mismatches is null) { BuildCells(Chart); return; }
        var refActionMap = ReferenceChart?.Legend.Actions.ToDictionary(a => a.Id);
        foreach (var cell in _cells)
        {
            // Mismatched cells stay fully opaque and take the reference chart's colour; if the
            // reference has no known action there, the cell keeps its current fill.
            if (mismatches.Contains((cell.Row, cell.Col)))
            {
                cell.Opacity = 1.0;
                var refAction = ReferenceChart?.GetCell(cell.Row, cell.Col);
                if (refAction is not null && refActionMap is not null && refActionMap.TryGetValue(refAction.Value, out var action))
                {
                    cell.Fill = BrushFromHex(action.ColorHex);
                    cell.TextForeground = ColorHelper.NeedsDarkText(action.ColorHex) ? DarkTextBrush : LightTextBrush;
                    cell.IsEmpty = false;
                }
            }
            else
            {
                // Matching cells are dimmed so that the mismatches stand out.
                cell.Opacity = 0.25;
            }
        }
    }

    /// <summary>
    /// Re-reads one cell from Chart and rebuilds the legend map on every call, so a legend change
    /// is picked up without a full rebuild.
    /// </summary>
    private void UpdateCell(int row, int col)
    {
        if (Chart is null || _cells is null) return;
        var cell = _cells.FirstOrDefault(c => c.Row == row && c.Col == col);
        if (cell is null) return;
        var actionMap = Chart.Legend.Actions.ToDictionary(a => a.Id);
        var actionId = Chart.GetCell(row, col);
        LegendAction? action = actionId is not null && actionMap.TryGetValue(actionId.Value, out var a) ? a : null;
        cell.IsEmpty = action is null;
        if (action is not null)
        {
            cell.Fill = BrushFromHex(action.ColorHex);
            cell.TextForeground = ColorHelper.NeedsDarkText(action.ColorHex) ? DarkTextBrush : LightTextBrush;
        }
    }

    /// <summary>
    /// Used for changes made outside this control's own paint and erase paths; each pair is found
    /// by a linear search of the cells.
    /// </summary>
    public void RefreshCells(IReadOnlyList<(int Row, int Col)> cells)
    {
        foreach (var (row, col) in cells)
        {
            UpdateCell(row, col);
        }
    }

    private void PaintAtCell(int row, int col)
    {
        var cell = (Row: row, Col: col);
        // The command receives a named (Row, Col) tuple, and the cell is refreshed only when the
        // command was allowed to run.
        if (PaintCellCommand?.CanExecute(cell) == true)
        {
            PaintCellCommand.Execute(cell);
            UpdateCell(row, col);
        }
    }

    private void EraseAtCell(int row, int col)
    {
        var cell = (Row: row, Col: col);
        if (EraseCellCommand?.CanExecute(cell) == true)
        {
            EraseCellCommand.Execute(cell);
            UpdateCell(row, col);
        }
    }

    /// <summary>
    /// Returns (-1, -1) before layout or for a point past the grid. Example: an ActualWidth of 390
    /// gives 30 per column, so X = 95 maps to column 3.
    /// </summary>
    private (int Row, int Col) GetCellAt(Point pos)
    {
        var cellW = CellsGrid.ActualWidth / 13.0;
        var cellH = CellsGrid.ActualHeight / 13.0;
        if (cellW <= 0 || cellH <= 0) return (-1, -1);
        var col = (int)(pos.X / cellW);
        var row = (int)(pos.Y / cellH);
        if (row < 0 || row > 12 || col < 0 || col > 12) return (-1, -1);
        return (row, col);
    }

    /// <summary>
    /// Steps along the longer axis, rounds the other and includes both ends. Math.Round rounds
    /// halves to even, so (0,0) to (2,4) yields (0,0), (0,1), (1,2), (2,3), (2,4).
    /// </summary>
    private static IEnumerable<(int Row, int Col)> CellsBetween(int r0, int c0, int r1, int c1)
    {
        var steps = Math.Max(Math.Abs(r1 - r0), Math.Abs(c1 - c0));
        if (steps == 0)
        {
            yield return (r0, c0);
            yield break;
        }
        for (var i = 0; i <= steps; i++)
            yield return (r0 + (int)Math.Round(i * (r1 - r0) / (double)steps),
                          c0 + (int)Math.Round(i * (c1 - c0) / (double)steps));
    }

    private void OnCellsGridMouseDown(object sender, MouseButtonEventArgs e)
    {
        // A second button pressed during a drag is ignored, so one drag never mixes painting and
        // erasing.
        if (_dragMode != DragMode.None) return;
        var pos = e.GetPosition(CellsGrid);
        var (row, col) = GetCellAt(pos);
        if (row < 0) return;
        if (e.ChangedButton == MouseButton.Left)
        {
            PaintAtCell(row, col);
            _lastDragCell = (row, col);
            _dragMode = DragMode.Paint;
            // Capturing the mouse keeps move and up events arriving after the pointer leaves the
            // grid.
            CellsGrid.CaptureMouse();
            e.Handled = true;
        }
        else if (e.ChangedButton == MouseButton.Right)
        {
            EraseAtCell(row, col);
            _lastDragCell = (row, col);
            _dragMode = DragMode.Erase;
            CellsGrid.CaptureMouse();
            e.Handled = true;
        }
    }

    private void OnCellsGridMouseMove(object sender, MouseEventArgs e)
    {
        if (_dragMode == DragMode.None) return;
        // If the button was released outside the window, the up event may never arrive, so the
        // drag ends here and the next press starts a fresh one.
        if ((_dragMode == DragMode.Paint && e.LeftButton != MouseButtonState.Pressed) ||
            (_dragMode == DragMode.Erase && e.RightButton != MouseButtonState.Pressed))
        {
            _dragMode = DragMode.None;
            _lastDragCell = default;
            CellsGrid.ReleaseMouseCapture();
            return;
        }
        var pos = e.GetPosition(CellsGrid);
        var (row, col) = GetCellAt(pos);
        // Points outside the grid are skipped without moving _lastDragCell, so re-entering fills a
        // line from the last cell inside the grid.
        if (row < 0 || (row == _lastDragCell.Row && col == _lastDragCell.Col)) return;
        var action = _dragMode == DragMode.Paint ? new Action<int, int>(PaintAtCell) : EraseAtCell;
        // Filling the whole line keeps fast moves from leaving gaps, and Skip(1) avoids applying
        // the command again to the cell already handled.
        foreach (var (r, c) in CellsBetween(_lastDragCell.Row, _lastDragCell.Col, row, col).Skip(1))
            action(r, c);
        _lastDragCell = (row, col);
    }

    private void OnCellsGridMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Only the button that started the drag can end it.
        if ((_dragMode == DragMode.Paint && e.ChangedButton == MouseButton.Left) ||
            (_dragMode == DragMode.Erase && e.ChangedButton == MouseButton.Right))
        {
            _dragMode = DragMode.None;
            _lastDragCell = default;
            CellsGrid.ReleaseMouseCapture();
        }
    }

    /// <summary>
    /// Paint follows the left button and Erase the right one.
    /// </summary>
    private enum DragMode { None, Paint, Erase }

    private static SolidColorBrush BrushFromHex(string hex)
    {
        // Blank or unparseable colour strings fall back to Transparent instead of throwing.
        if (string.IsNullOrWhiteSpace(hex)) return Brushes.Transparent;
        try
        {
            var color = (Color)ColorConverter.ConvertFromString(hex);
            return new SolidColorBrush(color);
        }
        catch { return Brushes.Transparent; }
    }
}
