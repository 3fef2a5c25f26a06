/*
 * Backs one grid cell of a chart configurator. It holds an optional ButtonDefinition record and
 * replaces it with a `with` copy whenever the view edits the label, color or linked chart. Every
 * change goes to the owner through onChanged with the cell's row and column, so the owner keeps
 * the authoritative grid. Selection, file picking and delete confirmation are handed to injected
 * callbacks. Setting Button raises change notifications for all derived view properties.
 */
using System;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MemoChart.Core;

namespace MemoChart.App.ViewModels;

public partial class ConfiguratorCellViewModel : ObservableObject
{
    public int Row { get; }
    public int Col { get; }
    private readonly Action<int, int, ButtonDefinition?> _onChanged;
    private readonly Action<ConfiguratorCellViewModel> _onSelected;
    private readonly Func<string?> _pickFile;
    private readonly Func<bool> _confirmDelete;

    /// <summary>
    /// Null means the cell has no button at all, while a non-null button with IsVisible false is
    /// hidden but keeps its settings.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsOn))]
    [NotifyPropertyChangedFor(nameof(IsHidden))]
    [NotifyPropertyChangedFor(nameof(Label))]
    [NotifyPropertyChangedFor(nameof(ColorHex))]
    [NotifyPropertyChangedFor(nameof(LinkedChartPath))]
    [NotifyPropertyChangedFor(nameof(ColorBrush))]
    [NotifyPropertyChangedFor(nameof(Foreground))]
    private ButtonDefinition? _button;

    [ObservableProperty]
    private bool _isPickerOpen;

    [ObservableProperty]
    private bool _isSelected;

    // View-facing state
    public bool IsOn => Button?.IsVisible == true;
    public bool IsHidden => Button is { IsVisible: false };
    /// <summary>
    /// Edits are ignored while Button is null, so setting Label on an empty cell neither creates a
    /// button nor calls onChanged.
    /// </summary>
    public string Label { get => Button?.Label ?? ""; set { if (Button is not null) { var b = Button with { Label = value }; Button = b; _onChanged(Row, Col, b); } } }
    public string ColorHex { get => Button?.ColorHex ?? "#808080"; set { if (Button is not null) { var b = Button with { ColorHex = value }; Button = b; _onChanged(Row, Col, b); } } }
    public string LinkedChartPath { get => Button?.LinkedChartPath ?? ""; set { if (Button is not null) { var b = Button with { LinkedChartPath = value }; Button = b; _onChanged(Row, Col, b); } } }
    /// <summary>
    /// An empty or unparsable hex makes ConvertFromString throw, and the brush falls back to gray.
    /// </summary>
    public Brush ColorBrush { get { try { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(Button?.ColorHex ?? "")); } catch { return Brushes.Gray; } } }
    public Brush Foreground => ColorHelper.NeedsDarkText(Button?.ColorHex ?? "") ? Brushes.Black : Brushes.White;

    // Two-step toggle command: OFF→ON, ON→request selection
    public IRelayCommand ToggleCommand { get; }

    public ConfiguratorCellViewModel(
        int row,
        int col,
        ButtonDefinition? initial,
        Action<int, int, ButtonDefinition?> onChanged,
        Action<ConfiguratorCellViewModel> onSelected,
        Func<string?> pickFile,
        Func<bool> confirmDelete)
    {
        Row = row;
        Col = col;
        _button = initial;
        _onChanged = onChanged;
        _onSelected = onSelected;
        _pickFile = pickFile;
        _confirmDelete = confirmDelete;

        ToggleCommand = new RelayCommand(Toggle);
    }

    private void Toggle()
    {
        // A visible button is only selected, so a second press is the step that leads to editing.
        if (Button?.IsVisible == true)
        {
            _onSelected(this);
            return;
        }
        // OFF → ON (or create default button)
        var shown = Button is not null ? Button with { IsVisible = true } : new ButtonDefinition("", "#808080", "", true);
        Button = shown;
        _onChanged(Row, Col, shown);
        _onSelected(this);
    }

    [RelayCommand]
    private void Hide()
    {
        if (Button is null) return;
        var b = Button with { IsVisible = false };
        Button = b;
        _onChanged(Row, Col, b);
    }

    [RelayCommand]
    private void SetColor(string hex)
    {
        // This goes through the ColorHex setter, so a null Button ignores the color, but the
        // picker still closes.
        ColorHex = hex;
        IsPickerOpen = false;
    }

    [RelayCommand]
    private void PickChart()
    {
        // A null result is taken as a cancelled pick, and the link is left as it was.
        var p = _pickFile();
        if (p is not null) LinkedChartPath = p;
    }

    /// <summary>
    /// This compares against the same gray default as the getters. For example, a button with an
    /// empty label, no link and ColorHex "#808080" counts as unconfigured, so Delete skips the
    /// confirmation.
    /// </summary>
    private bool IsConfigured =>
        !string.IsNullOrEmpty(Label)
        || !string.Equals(ColorHex, "#808080", StringComparison.OrdinalIgnoreCase)
        || !string.IsNullOrEmpty(LinkedChartPath);

    [RelayCommand]
    private void Delete()
    {
        if (Button is null) return;
        // Confirmation is asked only when settings would be lost, and declining leaves the button
        // untouched.
        if (IsConfigured && !_confirmDelete()) return;
        Button = null;
        _onChanged(Row, Col, null);
    }
}
