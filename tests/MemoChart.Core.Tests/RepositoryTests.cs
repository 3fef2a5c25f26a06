/*
 * Round-trip tests for the JSON repositories of charts, presets, dropdown lists and settings. Each
 * test saves a value, reads it back with a repository and compares the two. One test checks what
 * loading gives back for missing, malformed or off-grid files. All files go under a per-instance
 * temp folder, which Dispose deletes.
 */
using MemoChart.Core;

namespace MemoChart.Core.Tests;

public sealed class RepositoryTests : IDisposable
{
    /// <summary>
    /// The Guid keeps each test instance's files apart, so tests running side by side never share a
    /// folder.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "memochart-tests-" + Guid.NewGuid());

    public void Dispose()
    {
        // The existence check lets Dispose succeed for any test that never wrote a file.
        if (Directory.Exists(_dir)) Directory.Delete(_dir, recursive: true);
    }

    [Fact]
    public void Chart_SavedAndLoaded_KeepsNameNotesLegendAndCells()
    {
        var raise = new LegendAction(Guid.NewGuid(), "Raise", "#FF0000");
        var call = new LegendAction(Guid.NewGuid(), "Call", "#00FF00");
        var chart = new Chart { Name = "BTN open", Notes = "100bb" };
        chart.Legend.Add(raise);
        chart.Legend.Add(call);
        chart.SetCell(0, 0, raise.Id);
        chart.SetCell(12, 11, call.Id);
        // The "sub" folder does not exist yet, so this test also requires Save to create missing
        // folders.
        var path = Path.Combine(_dir, "sub", "a.mcchart");

        var repository = new JsonChartRepository();
        repository.Save(chart, path);
        var loaded = repository.Load(path);

        Assert.Equal("BTN open", loaded.Name);
        Assert.Equal("100bb", loaded.Notes);
        Assert.Equal([raise, call], loaded.Legend.Actions);
        Assert.Equal(raise.Id, loaded.GetCell(0, 0));
        Assert.Equal(call.Id, loaded.GetCell(12, 11));
        // Comparing every painted cell, not just the two checked above, catches stray cells
        // written or lost on load.
        Assert.Empty(PaintComparison.FindMismatches(loaded, chart));
    }

    [Fact]
    public void Preset_SavedAndLoaded_KeepsSizeAndButtons()
    {
        var preset = new Preset(2, 3);
        var button = new ButtonDefinition("UTG", "#112233", "charts/utg.mcchart", true);
        preset.SetButton(1, 2, button);
        var path = Path.Combine(_dir, "p.mcpreset");

        var repository = new JsonPresetRepository();
        repository.Save(preset, path);
        var loaded = repository.Load(path);

        Assert.Equal((2, 3), (loaded.Rows, loaded.Columns));
        Assert.Equal(button, loaded.GetButton(1, 2));
        // A slot that was never set must come back as null, not as a default button.
        Assert.Null(loaded.GetButton(0, 0));
    }

    [Fact]
    public void Dropdown_SavedAndLoaded_KeepsPathsInOrder()
    {
        var config = new DropdownConfig();
        // Added out of alphabetical order so the assertion proves order is kept rather than
        // sorted.
        config.Add("b.mcpreset");
        config.Add("a.mcpreset");
        var path = Path.Combine(_dir, "d.mcdropdown");

        var repository = new JsonDropdownRepository();
        repository.Save(config, path);

        Assert.Equal(["b.mcpreset", "a.mcpreset"], repository.Load(path).PresetPaths);
    }

    [Fact]
    public void Settings_SavedAndLoaded_AndMissingFileGivesDefaults()
    {
        var path = Path.Combine(_dir, "MemoChart", "settings.json");
        var store = new JsonSettingsStore(path);
        // Loading before any save exercises the missing-file path, which must yield the listed
        // defaults.
        var defaults = store.Load();
        Assert.Equal((Theme.Light, 1200, 800, 300), (defaults.Theme, defaults.WindowWidth, defaults.WindowHeight, defaults.ViewerPanelWidth));

        store.Save(new AppSettings { Theme = Theme.Dark, AlwaysOnTop = true, LastUsedFolder = _dir, ViewerPanelWidth = 420 });
        // A new store instance makes the check read from disk rather than from anything the first
        // store holds.
        var loaded = new JsonSettingsStore(path).Load();

        Assert.Equal((Theme.Dark, true, _dir, 420), (loaded.Theme, loaded.AlwaysOnTop, loaded.LastUsedFolder, loaded.ViewerPanelWidth));
    }

    [Fact]
    public void Load_MissingOrMalformedFiles_GiveEmptyValues()
    {
        Directory.CreateDirectory(_dir);
        var bad = Path.Combine(_dir, "bad.json");
        File.WriteAllText(bad, "{ not json");
        var offGrid = Path.Combine(_dir, "offgrid.json");
        File.WriteAllText(offGrid, """{ "name": "x", "cells": [ { "row": 13, "col": 0, "actionId": "00000000-0000-0000-0000-000000000001" } ] }""");

        foreach (var path in new[] { bad, Path.Combine(_dir, "missing.json") })
        {
            Assert.Empty(PaintComparison.FindMismatches(new JsonChartRepository().Load(path), new Chart()));
            var preset = new JsonPresetRepository().Load(path);
            Assert.Equal((1, 1), (preset.Rows, preset.Columns));
            Assert.Empty(new JsonDropdownRepository().Load(path).PresetPaths);
            Assert.Equal(1200, new JsonSettingsStore(path).Load().WindowWidth);
        }
        // The file names the chart "x", yet a cell at row 13 makes the whole load come back empty,
        // not just that cell.
        Assert.Equal(string.Empty, new JsonChartRepository().Load(offGrid).Name);
    }
}
