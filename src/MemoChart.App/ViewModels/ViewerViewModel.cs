using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using MemoChart.Core;

namespace MemoChart.App.ViewModels;

public partial class ViewerViewModel : ObservableObject
{
    private readonly IChartRepository _chartRepository;
    private readonly IPresetRepository _presetRepository;
    private readonly IDropdownRepository _dropdownRepository;
    private readonly AppSettings _settings;
    private readonly ISettingsStore _settingsStore;

    [ObservableProperty]
    private bool _alwaysOnTop;

    [ObservableProperty]
    private int _viewerPanelWidth;

    [ObservableProperty]
    private Chart? _chart;

    [ObservableProperty]
    private DropdownPresetItem? _selectedPreset;

    [ObservableProperty]
    private int _presetRows = 1;

    [ObservableProperty]
    private int _presetColumns = 1;

    public ObservableCollection<DropdownPresetItem> Presets { get; } = new();

    /// <summary>The chosen preset's cells row by row, a placeholder where no button shows.</summary>
    public ObservableCollection<PresetButtonViewModel> PresetButtons { get; } = new();

    public ViewerViewModel(
        IChartRepository chartRepository,
        IPresetRepository presetRepository,
        IDropdownRepository dropdownRepository,
        AppSettings settings,
        ISettingsStore settingsStore)
    {
        _chartRepository = chartRepository;
        _presetRepository = presetRepository;
        _dropdownRepository = dropdownRepository;
        _settings = settings;
        _settingsStore = settingsStore;
        // The backing fields are set directly so the change handlers below do not run, and do not
        // save the settings, during construction.
        _alwaysOnTop = settings.AlwaysOnTop;
        _viewerPanelWidth = settings.ViewerPanelWidth;
    }

    partial void OnAlwaysOnTopChanged(bool value)
    {
        _settings.AlwaysOnTop = value;
        // Every change writes the whole shared settings object, so any other setting changed on it
        // meanwhile is saved too.
        _settingsStore.Save(_settings);
    }

    partial void OnViewerPanelWidthChanged(int value)
    {
        _settings.ViewerPanelWidth = value;
        _settingsStore.Save(_settings);
    }

    [RelayCommand]
    private void LoadDropdown()
    {
        var dialog = new OpenFileDialog
        {
            Title = "Load Dropdown",
            Filter = "MemoChart Dropdown (*.mcdropdown;*.srdropdown)|*.mcdropdown;*.srdropdown",
            InitialDirectory = FileDialogFolder.Initial(_settings),
        };
        if (dialog.ShowDialog() != true) return;

        // Stored paths are resolved against the dropdown file's folder, as the Configurator does.
        var dropdownDir = Path.GetDirectoryName(dialog.FileName)!;
        // The list is replaced, not appended to, each time a dropdown is loaded.
        Presets.Clear();
        foreach (var rel in _dropdownRepository.Load(dialog.FileName).PresetPaths)
        {
            var abs = PathHelper.ToAbsolutePath(rel, dropdownDir);
            Presets.Add(new DropdownPresetItem(Path.GetFileNameWithoutExtension(abs), abs));
        }

        // Only reached after a file was chosen; cancelling keeps the folder remembered before.
        FileDialogFolder.Remember(_settings, _settingsStore, dialog.FileName);
    }

    partial void OnSelectedPresetChanged(DropdownPresetItem? value)
    {
        // Cleared first, so clearing the selection leaves no buttons.
        PresetButtons.Clear();
        if (value is null) return;

        var preset = _presetRepository.Load(value.Path);
        var presetDir = Path.GetDirectoryName(value.Path)!;
        // PresetButtons gets one entry per cell in row-major order; a 2x3 preset gives six.
        PresetRows = preset.Rows;
        PresetColumns = preset.Columns;
        for (int r = 0; r < preset.Rows; r++)
        for (int c = 0; c < preset.Columns; c++)
        {
            var button = preset.GetButton(r, c);
            // Hidden and missing buttons both take a placeholder so later buttons keep their grid
            // positions.
            if (button is not { IsVisible: true })
            {
                PresetButtons.Add(PresetButtonViewModel.Placeholder);
                continue;
            }

            // Resolved once per button; a null or empty link stays null or empty, and ShowChart
            // ignores it.
            var chartPath = PathHelper.ToAbsolutePath(button.LinkedChartPath, presetDir);
            PresetButtons.Add(new PresetButtonViewModel(button.Label, button.ColorHex, () => ShowChart(chartPath)));
        }
    }

    /// <summary>A button with no linked chart does nothing.</summary>
    private void ShowChart(string? path)
    {
        if (string.IsNullOrEmpty(path)) return;
        Chart = _chartRepository.Load(path);
    }
}
