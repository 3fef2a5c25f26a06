using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using MemoChart.Core;

namespace MemoChart.App.ViewModels;

public partial class PainterViewModel : ObservableObject
{
    private readonly IChartRepository _chartRepository;
    private readonly AppSettings _settings;
    private readonly ISettingsStore _settingsStore;

    /// <summary>
    /// Starts as an empty chart, so Chart is not null before New or Open.
    /// </summary>
    [ObservableProperty]
    private Chart _chart = new();

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PaintCellCommand))]
    private LegendActionViewModel? _activeAction;

    public ObservableCollection<LegendActionViewModel> LegendActions { get; } = new();

    /// <summary>Raised with the cells painted with an action whose colour changed, so the view repaints them.</summary>
    public event Action<IReadOnlyList<(int Row, int Col)>>? ActionColorChanged;

    /// <summary>Raised with the cells that a removed action left, now cleared.</summary>
    public event Action<IReadOnlyList<(int Row, int Col)>>? OrphanedCellsCleared;

    public PainterViewModel(IChartRepository chartRepository, AppSettings settings, ISettingsStore settingsStore)
    {
        _chartRepository = chartRepository;
        _settings = settings;
        _settingsStore = settingsStore;
    }

    [RelayCommand]
    private void New() => ShowChart(new Chart());

    [RelayCommand]
    private void Open()
    {
        var dialog = new OpenFileDialog
        {
            Title = "Open Chart",
            Filter = "MemoChart Chart (*.mcchart;*.srchart)|*.mcchart;*.srchart",
            InitialDirectory = FileDialogFolder.Initial(_settings),
        };
        if (dialog.ShowDialog() != true) return;

        ShowChart(_chartRepository.Load(dialog.FileName));
        FileDialogFolder.Remember(_settings, _settingsStore, dialog.FileName);
    }

    [RelayCommand]
    private void Save()
    {
        var dialog = new SaveFileDialog
        {
            Title = "Save Chart",
            Filter = "MemoChart Chart (*.mcchart)|*.mcchart",
            DefaultExt = ".mcchart",
            FileName = Chart.Name,
            InitialDirectory = FileDialogFolder.Initial(_settings),
        };
        if (dialog.ShowDialog() != true) return;

        _chartRepository.Save(Chart, dialog.FileName);
        FileDialogFolder.Remember(_settings, _settingsStore, dialog.FileName);
    }

    [RelayCommand]
    private void AddAction()
    {
        // Steps five hues round the palette's middle row, so the first thirteen actions differ
        // clearly in colour.
        var colorHex = ColorPalette.Swatches[(4 * ColorPalette.Columns) + (LegendActions.Count * 5 % 13)];
        // The label follows the count, so after a removal a new action can share a label; the Guid
        // keeps ids distinct.
        var action = new LegendAction(Guid.NewGuid(), $"Action {LegendActions.Count + 1}", colorHex);
        // Added to the legend before the view model exists, so OnActionChanged always finds it by
        // id.
        Chart.Legend.Add(action);
        var vm = new LegendActionViewModel(action, OnActionChanged);
        LegendActions.Add(vm);
        SetActiveAction(vm);
    }

    [RelayCommand]
    private void RemoveAction(LegendActionViewModel vm)
    {
        // Collected before clearing, since afterwards no cell would still hold the id; the same
        // list goes to OrphanedCellsCleared.
        var cleared = CellsPaintedWith(vm.Id);
        foreach (var (row, col) in cleared)
            Chart.SetCell(row, col, null);
        // Removed after its cells are cleared, so no cell refers to an action missing from the
        // legend.
        Chart.Legend.Remove(vm.Id);
        LegendActions.Remove(vm);
        // Clearing ActiveAction disables PaintCell, so the removed id cannot be painted again.
        if (ActiveAction == vm) ActiveAction = null;
        OrphanedCellsCleared?.Invoke(cleared);
    }

    [RelayCommand]
    private void SetActiveAction(LegendActionViewModel? vm)
    {
        // Only the chosen action is marked active; callers must pass a non-null action.
        if (ActiveAction != null)
            ActiveAction.IsActive = false;
        ActiveAction = vm;
        vm!.IsActive = true;
    }

    private bool CanPaintCell => ActiveAction is not null;

    [RelayCommand(CanExecute = nameof(CanPaintCell))]
    private void PaintCell((int Row, int Col) coord) => Chart.SetCell(coord.Row, coord.Col, ActiveAction!.Id);

    [RelayCommand]
    private void EraseCell((int Row, int Col) coord) => Chart.SetCell(coord.Row, coord.Col, null);

    /// <summary>Writes a renamed or recoloured action back into the legend.</summary>
    private void OnActionChanged(LegendAction action)
    {
        // Compared before Replace, because afterwards the legend already holds the new colour; a
        // rename alone raises no event.
        var colorChanged = Chart.Legend.Actions.FirstOrDefault(a => a.Id == action.Id)?.ColorHex != action.ColorHex;
        Chart.Legend.Replace(action);
        if (colorChanged) ActionColorChanged?.Invoke(CellsPaintedWith(action.Id));
    }

    private void ShowChart(Chart chart)
    {
        // Cleared first so no action from the previous chart stays selected.
        ActiveAction = null;
        LegendActions.Clear();
        foreach (var action in chart.Legend.Actions)
            LegendActions.Add(new LegendActionViewModel(action, OnActionChanged));
        // Assigned last, so when Chart changes LegendActions already matches its legend.
        Chart = chart;
    }

    private List<(int Row, int Col)> CellsPaintedWith(Guid actionId)
    {
        var cells = new List<(int, int)>();
        // Scans the 13 × 13 grid in row-major order.
        for (int r = 0; r < 13; r++)
        for (int c = 0; c < 13; c++)
            if (Chart.GetCell(r, c) == actionId)
                cells.Add((r, c));
        return cells;
    }
}
