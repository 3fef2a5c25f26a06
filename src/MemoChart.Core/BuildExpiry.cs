namespace MemoChart.Core;

public static class BuildExpiry
{
    /// <summary>Expired from the expiry date on, FinalWeek in the seven days before it, else Active.</summary>
    public static BuildExpiryState GetState(DateOnly expiryDate, DateOnly today) =>
        today >= expiryDate ? BuildExpiryState.Expired
        : today >= expiryDate.AddDays(-7) ? BuildExpiryState.FinalWeek
        : BuildExpiryState.Active;
}
