/*
 * Code-behind that keeps the painter grid in step with its view model. When the data context
 * changes, the view moves its event subscriptions to the new view model, and each event passes a
 * list of (row, col) cells to TheGrid.RefreshCells.
 */
using MemoChart.App.ViewModels;

namespace MemoChart.App.Views;

public partial class PainterView : System.Windows.Controls.UserControl
{
    public PainterView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        // Unsubscribing from the old view model stops it from repainting this grid after it is
        // replaced, and stops it from keeping this view referenced through the handlers.
        if (e.OldValue is PainterViewModel oldVm)
        {
            oldVm.OrphanedCellsCleared -= OnOrphanedCellsCleared;
            oldVm.ActionColorChanged -= OnActionColorChanged;
        }

        if (e.NewValue is PainterViewModel newVm)
        {
            newVm.OrphanedCellsCleared += OnOrphanedCellsCleared;
            newVm.ActionColorChanged += OnActionColorChanged;
        }
    }

    // Both events repaint only the cells the view model reports.
    private void OnOrphanedCellsCleared(System.Collections.Generic.IReadOnlyList<(int Row, int Col)> cells)
        => TheGrid.RefreshCells(cells);

    private void OnActionColorChanged(System.Collections.Generic.IReadOnlyList<(int Row, int Col)> cells)
        => TheGrid.RefreshCells(cells);
}
