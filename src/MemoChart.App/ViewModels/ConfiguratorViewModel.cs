/*
 * Edits a grid of chart-link buttons and an ordered list of preset files for a dropdown, loading
 * and saving both through file dialogs. The grid's source of truth is _workingPreset, and the
 * Cells collection is rebuilt from it whenever its size changes. Each cell gets callbacks into
 * this class to write edits back, select itself, pick a chart file and confirm a delete. On save,
 * linked chart paths are made relative to the folder of the target file, and on load they are
 * turned back into absolute paths. Every dialog opens in the last used folder, which is saved to
 * settings after each file is chosen.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MemoChart.Core;
using Microsoft.Win32;

namespace MemoChart.App.ViewModels;

public partial class ConfiguratorViewModel : ObservableObject
{
    private const int DefaultRows = 4;
    private const int DefaultCols = 4;

    private readonly AppSettings _settings;
    private readonly ISettingsStore _settingsStore;
    private readonly IPresetRepository _presetRepository;
    private readonly IDropdownRepository _dropdownRepository;
    /// <summary>
    /// The grid being edited. Cells write into it through OnCellChanged, and it is replaced
    /// whenever the grid is resized, loaded or cleared.
    /// </summary>
    private Preset _workingPreset = new(DefaultRows, DefaultCols);
    /// <summary>
    /// Set while Load and ClearPreset assign Rows and Columns themselves. Without it, setting Rows
    /// first would call Resized on the new preset with the new row count and the old column count,
    /// then rebuild again when Columns changes.
    /// </summary>
    private bool _isLoading;
    /// <summary>
    /// Holds the dropdown file last saved or loaded, and is reset to null by ClearDropdown.
    /// </summary>
    private string? _currentDropdownPath;

    public bool IsEditing => SelectedCell is not null;

    public ObservableCollection<ConfiguratorCellViewModel> Cells { get; } = new();
    public ObservableCollection<DropdownPresetItem> DropdownPresets { get; } = new();

    [ObservableProperty] private int _rows = DefaultRows;
    [ObservableProperty] private int _columns = DefaultCols;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsEditing))]
    private ConfiguratorCellViewModel? _selectedCell;

    /// <summary>
    /// A value of -1 means nothing is selected. Each change re-evaluates whether the remove and
    /// move commands can run.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RemoveDropdownPresetCommand))]
    [NotifyCanExecuteChangedFor(nameof(MoveDropdownPresetUpCommand))]
    [NotifyCanExecuteChangedFor(nameof(MoveDropdownPresetDownCommand))]
    private int _selectedDropdownIndex = -1;

    public ConfiguratorViewModel(
        AppSettings settings,
        ISettingsStore settingsStore,
        IPresetRepository presetRepository,
        IDropdownRepository dropdownRepository)
    {
        _settings = settings;
        _settingsStore = settingsStore;
        _presetRepository = presetRepository;
        _dropdownRepository = dropdownRepository;
        RebuildCells();
    }

    /// <summary>
    /// Runs when the bound Rows value changes and resizes the working preset while keeping the
    /// current column count.
    /// </summary>
    partial void OnRowsChanged(int value)
    {
        if (!_isLoading) ResizeGrid(value, Columns);
    }

    partial void OnColumnsChanged(int value)
    {
        if (!_isLoading) ResizeGrid(Rows, value);
    }

    private void ResizeGrid(int newRows, int newCols)
    {
        // Resized returns a preset with the new size, and the old cell view models are then
        // discarded and rebuilt from it.
        _workingPreset = _workingPreset.Resized(newRows, newCols);
        RebuildCells();
    }

    private void RebuildCells()
    {
        // The selection is cleared first because the cell objects it points to are about to be
        // thrown away.
        SelectedCell = null;
        Cells.Clear();
        // Cells are added row by row, so a 2×3 grid gives (0,0), (0,1), (0,2), (1,0), (1,1),
        // (1,2).
        for (int r = 0; r < _workingPreset.Rows; r++)
        {
            for (int c = 0; c < _workingPreset.Columns; c++)
            {
                Cells.Add(new ConfiguratorCellViewModel(
                    r, c,
                    _workingPreset.GetButton(r, c),
                    OnCellChanged,
                    SelectCell,
                    PickFile,
                    ConfirmDelete));
            }
        }
    }

    /// <summary>
    /// Callback from a cell. If the edited cell is the selected one and its button is now null or
    /// not visible, the selection is dropped, which also hides the editor through IsEditing.
    /// </summary>
    private void OnCellChanged(int row, int col, ButtonDefinition? value)
    {
        _workingPreset.SetButton(row, col, value);
        if (SelectedCell?.Row == row && SelectedCell.Col == col &&
            value?.IsVisible != true)
        {
            SelectedCell.IsSelected = false;
            SelectedCell = null;
        }
    }

    private void SelectCell(ConfiguratorCellViewModel cell)
    {
        // Keeps at most one cell flagged IsSelected by clearing the flag on the previous
        // selection.
        if (SelectedCell is not null) SelectedCell.IsSelected = false;
        SelectedCell = cell;
        cell.IsSelected = true;
    }

    [RelayCommand]
    private void Save()
    {
        var dlg = new SaveFileDialog
        {
            Title = "Save Preset",
            Filter = "MemoChart Preset (*.mcpreset)|*.mcpreset",
            DefaultExt = ".mcpreset",
            InitialDirectory = EffectiveInitialDirectory()
        };
        if (dlg.ShowDialog() != true) return;

        var targetDir = Path.GetDirectoryName(dlg.FileName)!;
        // The paths are rewritten into a separate copy, so _workingPreset keeps its absolute paths
        // for further editing. Empty cells are left unset in the copy.
        var toSave = new Preset(_workingPreset.Rows, _workingPreset.Columns);
        for (int r = 0; r < _workingPreset.Rows; r++)
        for (int c = 0; c < _workingPreset.Columns; c++)
        {
            var btn = _workingPreset.GetButton(r, c);
            if (btn is not null)
                toSave.SetButton(r, c, btn with
                {
                    LinkedChartPath = PathHelper.ToRelativePath(btn.LinkedChartPath, targetDir)
                });
        }
        _presetRepository.Save(toSave, dlg.FileName);
        UpdateLastUsedFolder(dlg.FileName);
    }

    [RelayCommand]
    private void Load()
    {
        var dlg = new OpenFileDialog
        {
            Title = "Load Preset",
            Filter = "MemoChart Preset (*.mcpreset;*.srpreset)|*.mcpreset;*.srpreset",
            InitialDirectory = EffectiveInitialDirectory()
        };
        if (dlg.ShowDialog() != true) return;

        var presetDir = Path.GetDirectoryName(dlg.FileName)!;
        var loaded = _presetRepository.Load(dlg.FileName);
        // Mirrors Save: each stored link is resolved against the folder of the preset file before
        // the copy is used.
        var toApply = new Preset(loaded.Rows, loaded.Columns);
        for (int r = 0; r < loaded.Rows; r++)
        for (int c = 0; c < loaded.Columns; c++)
        {
            var btn = loaded.GetButton(r, c);
            if (btn is not null)
                toApply.SetButton(r, c, btn with
                {
                    LinkedChartPath = PathHelper.ToAbsolutePath(btn.LinkedChartPath, presetDir)
                });
        }
        // The preset is swapped in before Rows and Columns are set. Because _isLoading is set,
        // those setters do not resize, and a single RebuildCells runs instead.
        _isLoading = true;
        try
        {
            _workingPreset = toApply;
            Rows = toApply.Rows;
            Columns = toApply.Columns;
            RebuildCells();
        }
        finally { _isLoading = false; }
        UpdateLastUsedFolder(dlg.FileName);
    }

    [RelayCommand]
    private void ClearPreset()
    {
        _isLoading = true;
        try
        {
            _workingPreset = new Preset(DefaultRows, DefaultCols);
            Rows = DefaultRows;
            Columns = DefaultCols;
            RebuildCells();
        }
        finally { _isLoading = false; }
    }

    [RelayCommand]
    private void AddDropdownPreset()
    {
        var dlg = new OpenFileDialog
        {
            Title = "Add Preset to Dropdown",
            Filter = "MemoChart Preset (*.mcpreset;*.srpreset)|*.mcpreset;*.srpreset",
            InitialDirectory = EffectiveInitialDirectory()
        };
        if (dlg.ShowDialog() != true) return;

        DropdownPresets.Add(new DropdownPresetItem(
            Path.GetFileNameWithoutExtension(dlg.FileName), dlg.FileName));
        // Adding an item changes Count, so Move Down may become allowed. For example, with index 2
        // selected in a list of 3, the check 2 < 2 fails, but after the add it becomes 2 < 3.
        MoveDropdownPresetDownCommand.NotifyCanExecuteChanged();
        UpdateLastUsedFolder(dlg.FileName);
    }

    [RelayCommand(CanExecute = nameof(CanActOnSelection))]
    private void RemoveDropdownPreset()
    {
        int idx = SelectedDropdownIndex;
        // The command can still be run directly, so a stale or out-of-range index is ignored.
        if (idx < 0 || idx >= DropdownPresets.Count) return;
        DropdownPresets.RemoveAt(idx);
    }

    [RelayCommand(CanExecute = nameof(CanMoveUp))]
    private void MoveDropdownPresetUp()
    {
        int idx = SelectedDropdownIndex;
        // Index 0 has no item above it, and -1 means nothing is selected.
        if (idx <= 0) return;
        DropdownPresets.Move(idx, idx - 1);
    }

    [RelayCommand(CanExecute = nameof(CanMoveDown))]
    private void MoveDropdownPresetDown()
    {
        int idx = SelectedDropdownIndex;
        // The last item cannot move down. With Count 3, an index of 2 meets 2 >= 2 and returns.
        if (idx < 0 || idx >= DropdownPresets.Count - 1) return;
        DropdownPresets.Move(idx, idx + 1);
    }

    private bool CanActOnSelection() => SelectedDropdownIndex >= 0;
    private bool CanMoveUp() => SelectedDropdownIndex > 0;
    /// <summary>
    /// Matches the guard in MoveDropdownPresetDown, so the button state and the action agree.
    /// </summary>
    private bool CanMoveDown() =>
        SelectedDropdownIndex >= 0 && SelectedDropdownIndex < DropdownPresets.Count - 1;

    [RelayCommand]
    private void SaveDropdown()
    {
        var dlg = new SaveFileDialog
        {
            Title = "Save Dropdown",
            Filter = "MemoChart Dropdown (*.mcdropdown)|*.mcdropdown",
            DefaultExt = ".mcdropdown",
            InitialDirectory = EffectiveInitialDirectory()
        };
        if (dlg.ShowDialog() != true) return;

        var targetDir = Path.GetDirectoryName(dlg.FileName)!;
        // Only the paths are stored, in list order and relative to the dropdown file's folder.
        // Display names are rebuilt from the file names when the dropdown is loaded.
        var config = new DropdownConfig();
        foreach (var p in DropdownPresets)
            config.Add(PathHelper.ToRelativePath(p.Path, targetDir));

        _dropdownRepository.Save(config, dlg.FileName);
        _currentDropdownPath = dlg.FileName;
        UpdateLastUsedFolder(dlg.FileName);
    }

    [RelayCommand]
    private void LoadDropdown()
    {
        var dlg = new OpenFileDialog
        {
            Title = "Load Dropdown",
            Filter = "MemoChart Dropdown (*.mcdropdown;*.srdropdown)|*.mcdropdown;*.srdropdown",
            InitialDirectory = EffectiveInitialDirectory()
        };
        if (dlg.ShowDialog() != true) return;

        var targetDir = Path.GetDirectoryName(dlg.FileName)!;
        var loaded = _dropdownRepository.Load(dlg.FileName);
        // A load replaces the whole list, not merging into it.
        DropdownPresets.Clear();
        foreach (var rel in loaded.PresetPaths)
        {
            var abs = PathHelper.ToAbsolutePath(rel, targetDir);
            DropdownPresets.Add(new DropdownPresetItem(Path.GetFileNameWithoutExtension(abs), abs));
        }

        _currentDropdownPath = dlg.FileName;
        UpdateLastUsedFolder(dlg.FileName);
    }

    [RelayCommand]
    private void ClearDropdown()
    {
        DropdownPresets.Clear();
        // Resets the selection to -1 so the remove and move commands become disabled.
        SelectedDropdownIndex = -1;
        _currentDropdownPath = null;
    }

    /// <summary>
    /// Asks the user to confirm before a cell's button is deleted, and returns true only when Yes
    /// is chosen.
    /// </summary>
    private bool ConfirmDelete() =>
        System.Windows.MessageBox.Show(
            "Delete this button?", "MemoChart",
            System.Windows.MessageBoxButton.YesNo,
            System.Windows.MessageBoxImage.Question) ==
        System.Windows.MessageBoxResult.Yes;

    /// <summary>
    /// Returns null when the user cancels, and leaves the last used folder unchanged in that case.
    /// </summary>
    private string? PickFile()
    {
        var dlg = new OpenFileDialog
        {
            Title = "Link to Chart",
            Filter = "MemoChart Chart (*.mcchart;*.srchart)|*.mcchart;*.srchart",
            InitialDirectory = EffectiveInitialDirectory()
        };
        if (dlg.ShowDialog() != true) return null;
        UpdateLastUsedFolder(dlg.FileName);
        return dlg.FileName;
    }

    /// <summary>
    /// Falls back to the user's Documents folder when no folder has been stored or the stored one
    /// no longer exists.
    /// </summary>
    private string EffectiveInitialDirectory()
    {
        var last = _settings.LastUsedFolder;
        if (string.IsNullOrEmpty(last) || !Directory.Exists(last))
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        return last;
    }

    /// <summary>
    /// The settings are saved to the store on every successful file choice, not only when the
    /// application exits.
    /// </summary>
    private void UpdateLastUsedFolder(string filePath)
    {
        var dir = Path.GetDirectoryName(filePath);
        if (dir is null) return;
        _settings.LastUsedFolder = dir;
        _settingsStore.Save(_settings);
    }
}

/// <summary>
/// An entry in the dropdown list. Its display name comes from the file name without its extension.
/// </summary>
public sealed class DropdownPresetItem
{
    public DropdownPresetItem(string name, string path)
    {
        Name = name;
        Path = path;
    }

    public string Name { get; }
    public string Path { get; }

    /// <summary>
    /// Returning Name lets a list control with no item template show the preset's name instead of
    /// the type name.
    /// </summary>
    public override string ToString() => Name;
}
