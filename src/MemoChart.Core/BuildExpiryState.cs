/*
 * Declares three build expiry states: Active, FinalWeek and Expired.
 */
namespace MemoChart.Core;

public enum BuildExpiryState
{
    Active,
    FinalWeek,
    Expired
}
