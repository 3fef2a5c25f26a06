/*
 * Immutable button settings, compared by value; the linked chart path may be null.
 */
namespace MemoChart.Core;

public sealed record ButtonDefinition(
    string Label,
    string ColorHex,
    string? LinkedChartPath,
    bool IsVisible);
