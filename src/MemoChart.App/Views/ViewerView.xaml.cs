using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MemoChart.App.ViewModels;

namespace MemoChart.App.Views;

public partial class ViewerView : UserControl
{
    private const double ContentReserve = 557;
    private const double PanelFloor = 224;

    public ViewerView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The panel column is clamped between <see cref="PanelFloor"/> and what is left of the main area after
    /// <see cref="ContentReserve"/>, so a wide panel can't push the chart out of reach.
    /// </summary>
    private void ApplyPanelWidth()
    {
        if (DataContext is not ViewerViewModel vm)
        {
            return;
        }

        var availableWidth = MainAreaGrid.ActualWidth;
        // Before layout ActualWidth is 0, so the window width, then 1200, stands in.
        if (availableWidth <= 0)
        {
            availableWidth = Window.GetWindow(this)?.ActualWidth ?? 1200;
        }

        // With a width of 1000 the maximum is 443, so a stored 600 shows as 443; below 781 the
        // panel stays at 224.
        var maxWidth = Math.Max(PanelFloor, availableWidth - ContentReserve);
        var effective = Math.Clamp(vm.ViewerPanelWidth, PanelFloor, maxWidth);
        PanelColumn.Width = new GridLength(effective);
    }

    private void MainAreaGrid_Loaded(object sender, RoutedEventArgs e) => ApplyPanelWidth();

    private void MainAreaGrid_SizeChanged(object sender, SizeChangedEventArgs e) => ApplyPanelWidth();

    private void PanelSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        if (DataContext is ViewerViewModel vm)
        {
            // Stores the dragged width truncated to int; later resizes clamp it again.
            vm.ViewerPanelWidth = (int)PanelColumn.ActualWidth;
        }
    }
}
