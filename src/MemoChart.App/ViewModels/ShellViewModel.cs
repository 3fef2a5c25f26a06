using System.Diagnostics;
using CommunityToolkit.Mvvm.Input;
using MemoChart.Core;

namespace MemoChart.App.ViewModels;

/// <summary>The main window's binding root: the four tabs, the theme switch and help.</summary>
public partial class ShellViewModel
{
    private readonly AppSettings _settings;
    private readonly ISettingsStore _settingsStore;

    public ShellViewModel(
        PainterViewModel painter,
        ViewerViewModel viewer,
        ConfiguratorViewModel configurator,
        MemoryHelperViewModel memoryHelper,
        AppSettings settings,
        ISettingsStore settingsStore,
        BuildExpiryState expiryState)
    {
        Painter = painter;
        Viewer = viewer;
        Configurator = configurator;
        MemoryHelper = memoryHelper;
        _settings = settings;
        _settingsStore = settingsStore;
        // Only Expired hides the tabs; any other state shows them.
        IsExpired = expiryState == BuildExpiryState.Expired;
    }

    public PainterViewModel Painter { get; }
    public ViewerViewModel Viewer { get; }
    public ConfiguratorViewModel Configurator { get; }
    public MemoryHelperViewModel MemoryHelper { get; }

    /// <summary>An expired build shows where to download the current one instead of the tabs.</summary>
    public bool IsExpired { get; }
    public string DownloadUrl => AppConstants.DownloadUrl;

    [RelayCommand]
    private void ToggleTheme()
    {
        // Any value other than Light becomes Light.
        _settings.Theme = _settings.Theme == Theme.Light ? Theme.Dark : Theme.Light;
        // Saved before the theme is applied.
        _settingsStore.Save(_settings);
        App.ApplyTheme(_settings.Theme);
    }

    [RelayCommand]
    private void OpenHelp() => Process.Start(new ProcessStartInfo(AppConstants.HelpUrl) { UseShellExecute = true });
}
