/*
 * Starts the application: it migrates and loads settings, works out the build-expiry state,
 * registers repositories, services and view models as singletons, then resolves the main window
 * only if the license check passes. The window takes its size and always-on-top flag from
 * settings. Changes to the viewer's AlwaysOnTop are mirrored into Topmost, and closing writes the
 * size back through the same store. In the build's final week, an informational message is shown
 * once if the update check reports failure. ApplyTheme swaps the active light or dark dictionary
 * and updates the title bar.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using MemoChart.App.Infrastructure;
using MemoChart.App.Interop;
using MemoChart.App.ViewModels;
using MemoChart.Core;
using Microsoft.Extensions.DependencyInjection;

namespace MemoChart.App;

public partial class App : Application
{
    private ServiceProvider? _services;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // Called before Load, so settings are read only after the migration step has run.
        SettingsMigration.TryMigrate();
        var settingsStore = new JsonSettingsStore();
        var settings = settingsStore.Load();
        var expiryState = BuildExpiry.GetState(AppConstants.BuildExpiryDate, DateOnly.FromDateTime(DateTime.Now));

        var services = new ServiceCollection();
        services.AddSingleton<IChartRepository, JsonChartRepository>();
        services.AddSingleton<IPresetRepository, JsonPresetRepository>();
        services.AddSingleton<IDropdownRepository, JsonDropdownRepository>();
        // The store instance and the loaded settings object are registered as they are, so the
        // Closing handler and anything that resolves Settings share one object.
        services.AddSingleton<ISettingsStore>(settingsStore);
        services.AddSingleton(settings);
        services.AddSingleton<ILicenseGate, LicenseGateStub>();
        // The non-generic overload registers the value already computed above as the
        // BuildExpiryState singleton.
        services.AddSingleton(typeof(BuildExpiryState), expiryState);
        services.AddSingleton(new UpdateService(UpdateService.ResolveFeedUrl()));
        services.AddSingleton<PainterViewModel>();
        services.AddSingleton<ViewerViewModel>();
        services.AddSingleton<ConfiguratorViewModel>();
        services.AddSingleton<MemoryHelperViewModel>();
        services.AddSingleton<ShellViewModel>();
        services.AddSingleton<MainWindow>();
        _services = services.BuildServiceProvider();

        // Checked after the container is built but before any window is resolved; on failure, the
        // return after Shutdown keeps the window from being created or shown.
        if (!_services.GetRequiredService<ILicenseGate>().IsLicensed())
        {
            MessageBox.Show("A valid license is required.", "MemoChart");
            Shutdown();
            return;
        }

        // Not awaited, so startup carries on while the check runs; its result is read later
        // through LastCheckOutcome.
        _services.GetRequiredService<UpdateService>().CheckAndStageUpdateAsync();

        ApplyTheme(settings.Theme);

        var window = _services.GetRequiredService<MainWindow>();
        window.Width = settings.WindowWidth;
        window.Height = settings.WindowHeight;
        window.Topmost = settings.AlwaysOnTop;

        var viewerVm = _services.GetRequiredService<ViewerViewModel>();
        viewerVm.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == "AlwaysOnTop")
            {
                window.Topmost = viewerVm.AlwaysOnTop;
            }
        };

        window.Closing += (_, _) =>
        {
            // The cast truncates fractional sizes, so 1023.7 is saved as 1023.
            settings.WindowWidth = (int)window.Width;
            settings.WindowHeight = (int)window.Height;
            settingsStore.Save(settings);
        };

        // Applied on SourceInitialized because the window handle exists only from that point.
        window.SourceInitialized += (_, _) => DarkTitleBar.Apply(window, settings.Theme == Theme.Dark);

        window.Show();

        if (expiryState == BuildExpiryState.FinalWeek)
        {
            var updates = _services.GetRequiredService<UpdateService>();
            // The flag keeps the message to at most one showing, although both the initial post
            // and every outcome change call WarnIfUpdateFailed.
            var warned = false;

            void WarnIfUpdateFailed()
            {
                if (warned || updates.LastCheckOutcome != UpdateCheckOutcome.Failed)
                {
                    return;
                }

                warned = true;
                MessageBox.Show(
                    window,
                    "This build of MemoChart stops working on "
                        + AppConstants.BuildExpiryDate.ToString("d MMMM yyyy", CultureInfo.InvariantCulture)
                        + " and the automatic update check could not reach the update server. Please download the current version from product-site.example/download — your charts and files are unaffected.",
                    "MemoChart",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }

            updates.PropertyChanged += (_, args) =>
            {
                if (args.PropertyName == "LastCheckOutcome")
                {
                    // Posting through the window's dispatcher runs the check on the UI thread,
                    // whichever thread raised the event.
                    window.Dispatcher.BeginInvoke(new Action(WarnIfUpdateFailed));
                }
            };

            // This first post covers a check that had already failed before the handler above was
            // attached.
            window.Dispatcher.BeginInvoke(new Action(WarnIfUpdateFailed));
        }
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Null-conditional, since _services is unset if the app exits before OnStartup builds the
        // container.
        _services?.Dispose();
        base.OnExit(e);
    }

    internal static void ApplyTheme(Theme theme)
    {
        var dictionaries = Current.Resources.MergedDictionaries;
        // Only the first dictionary whose source names Light.xaml or Dark.xaml is removed before
        // the new one is added.
        var existing = dictionaries.FirstOrDefault(d =>
            (d.Source?.OriginalString.Contains("Light.xaml") ?? false)
            || (d.Source?.OriginalString.Contains("Dark.xaml") ?? false));
        if (existing != null)
        {
            dictionaries.Remove(existing);
        }

        var isDark = theme == Theme.Dark;
        // Inserting at index 0 gives the theme the lowest priority among merged dictionaries,
        // because WPF searches later merged dictionaries first.
        dictionaries.Insert(0, new ResourceDictionary
        {
            Source = new Uri("/MemoChart.App;component/Themes/" + (isDark ? "Dark" : "Light") + ".xaml", UriKind.Relative),
        });

        DarkTitleBar.Apply(Current.MainWindow, isDark);
    }
}
