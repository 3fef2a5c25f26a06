using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MemoChart.App.Controls;

/// <summary>One of the 169 cells that ChartGridControl builds and then changes in place.</summary>
public partial class CellItem : ObservableObject
{
    public int Row { get; init; }
    public int Col { get; init; }
    public string Label { get; init; } = string.Empty;

    [ObservableProperty]
    private bool _isEmpty;

    [ObservableProperty]
    private Brush? _fill;

    [ObservableProperty]
    private Brush? _textForeground;

    [ObservableProperty]
    private double _opacity = 1.0;
}
