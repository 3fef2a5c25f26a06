/*
 * Possible results of an update check, including one where none ran.
 */
namespace MemoChart.App.Infrastructure;

public enum UpdateCheckOutcome
{
    NotChecked,
    NotInstalled,
    UpToDate,
    UpdateStaged,
    Failed,
}
