using System.Windows;
using System.Windows.Controls;

namespace MemoChart.App.Views;

public partial class MemoryHelperView : UserControl
{
    public MemoryHelperView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Hold-to-peek: while the mouse is held down on the button the paint-solution panel is
    /// shown, then it reverts on release. Capture is taken at the press so it reliably releases even if the
    /// mouse leaves the button.
    /// </summary>
    private void PeekButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (DataContext is ViewModels.MemoryHelperViewModel vm)
        {
            vm.IsPeeking = true;
        }

        PeekButton.CaptureMouse();
        // Marked handled so the button's own press handling does not run.
        e.Handled = true;
    }

    private void PeekButton_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        EndPeek();
        e.Handled = true;
    }

    /// <summary>
    /// Capture lost without a button release also ends the peek.
    /// </summary>
    private void PeekButton_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
    {
        EndPeek();
    }

    private void EndPeek()
    {
        if (DataContext is ViewModels.MemoryHelperViewModel vm)
        {
            vm.IsPeeking = false;
        }

        // Releasing capture raises LostMouseCapture, which re-enters EndPeek; this check stops the
        // second pass from releasing again.
        if (PeekButton.IsMouseCaptured)
        {
            PeekButton.ReleaseMouseCapture();
        }
    }
}
