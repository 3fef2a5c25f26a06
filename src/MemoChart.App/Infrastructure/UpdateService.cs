using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Velopack;

namespace MemoChart.App.Infrastructure;

/// <summary>Checks the update feed and downloads a new version, which Program applies at the next start.</summary>
public partial class UpdateService : ObservableObject
{
    private const string FeedVariable = "MEMOCHART_UPDATE_FEED";
    private const string DefaultFeedUrl = "https://product-site.example/updates";

    private readonly string _feedUrl;

    [ObservableProperty]
    private UpdateCheckOutcome _lastCheckOutcome;

    public UpdateService(string feedUrl)
    {
        _feedUrl = feedUrl;
    }

    public static string ResolveFeedUrl() =>
        Environment.GetEnvironmentVariable(FeedVariable) is { Length: > 0 } feed ? feed : DefaultFeedUrl;

    /// <summary>Never throws: any error is reported as <see cref="UpdateCheckOutcome.Failed"/>.</summary>
    public async Task CheckAndStageUpdateAsync()
    {
        try
        {
            var manager = new UpdateManager(_feedUrl);
            if (!manager.IsInstalled)
            {
                LastCheckOutcome = UpdateCheckOutcome.NotInstalled;
                return;
            }

            var update = await manager.CheckForUpdatesAsync();
            if (update is null)
            {
                LastCheckOutcome = UpdateCheckOutcome.UpToDate;
                return;
            }

            await manager.DownloadUpdatesAsync(update);
            LastCheckOutcome = UpdateCheckOutcome.UpdateStaged;
        }
        catch
        {
            LastCheckOutcome = UpdateCheckOutcome.Failed;
        }
    }
}
