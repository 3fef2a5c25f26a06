/*
 * Exposes one LegendAction's label and colour for binding, with active and picker-open flags for
 * the view. Each label or colour change rebuilds a LegendAction from the current values and passes
 * it to the callback given at construction.
 */
using System;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MemoChart.Core;

namespace MemoChart.App.ViewModels;

public partial class LegendActionViewModel : ObservableObject
{
    public Guid Id { get; }
    private readonly Action<LegendAction> _onChanged;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ColorBrush))]
    private string? _colorHex;

    [ObservableProperty]
    private string? _label;

    [ObservableProperty]
    private bool _isActive;

    [ObservableProperty]
    private bool _isPickerOpen;

    public LegendActionViewModel(LegendAction action, Action<LegendAction> onEdit)
    {
        Id = action.Id;
        // Writing the backing fields directly raises no change notification, so the callback does
        // not fire during construction.
        _label = action.Label;
        _colorHex = action.ColorHex;
        _onChanged = onEdit;
    }

    /// <summary>
    /// Unparseable or blank hex text yields a transparent brush instead of throwing.
    /// </summary>
    public Brush ColorBrush
    {
        get
        {
            if (string.IsNullOrWhiteSpace(ColorHex)) return Brushes.Transparent;
            try
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorHex));
            }
            catch
            {
                return Brushes.Transparent;
            }
        }
    }

    /// <summary>
    /// Setting the colour also closes the picker, and the colour change fires the callback.
    /// </summary>
    [RelayCommand]
    private void SetColor(string hex)
    {
        ColorHex = hex;
        IsPickerOpen = false;
    }

    partial void OnColorHexChanged(string? value)
    {
        _onChanged(new LegendAction(Id, Label, value));
    }

    partial void OnLabelChanged(string? value)
    {
        _onChanged(new LegendAction(Id, value, ColorHex));
    }
}
