using System;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Input;
using MemoChart.Core;

namespace MemoChart.App.ViewModels;

/// <summary>
/// Lightweight view model wrapping a preset for display in a toolbar slot.
/// Colors are pre-computed WPF <see cref="System.Windows.Media.Brush"/> objects
/// so the XAML does not need a color-converter.
/// Uses a parameterless <see cref="RelayCommand"/> for WPF command binding.
/// </summary>
public sealed class PresetButtonViewModel
{
    /// <summary>Returns <c>true</c> for normal preset buttons; <c>false</c> for the placeholder.</summary>
    public bool IsVisible { get; }

    /// <summary>Invisible placeholder instance</summary>
    public static PresetButtonViewModel Placeholder { get; } = new();

    public string Label { get; }
    public Brush Background { get; }
    public Brush Foreground { get; }

    /// <summary>Command that loads this preset's chart</summary>
    public IRelayCommand LoadChartCommand { get; }

    public PresetButtonViewModel(string label, string colorHex, Action loadChart)
    {
        IsVisible        = true;
        Label            = label;
        Background       = ParseBrush(colorHex);
        // Text colour is chosen from the raw hex, separately from ParseBrush, so it does not
        // depend on whether parsing succeeded.
        Foreground       = ColorHelper.NeedsDarkText(colorHex) ? Brushes.Black : Brushes.White;
        LoadChartCommand = new RelayCommand(loadChart);
    }

    /// <summary>Parameterless constructor used only by <see cref="Placeholder"/>.</summary>
    private PresetButtonViewModel()
    {
        IsVisible        = false;
        Label            = string.Empty;
        Background       = Brushes.Transparent;
        Foreground       = Brushes.Transparent;
        // The placeholder has no command, and null! only silences the nullable warning. Check
        // IsVisible before using LoadChartCommand.
        LoadChartCommand = null!;
    }

    private static SolidColorBrush ParseBrush(string colorHex)
    {
        try
        {
            // ConvertFromString returns object, hence the cast to Color.
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorHex));
        }
        catch
        {
            // Any parse failure, such as text that is not a colour name or hex code, falls back to
            // grey rather than throwing. Brushes.Gray is itself a SolidColorBrush, so it fits the
            // return type.
            return Brushes.Gray;
        }
    }
}
