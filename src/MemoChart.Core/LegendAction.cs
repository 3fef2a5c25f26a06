/*
 * Immutable legend entry whose value equality covers its Guid Id, label and color.
 */
namespace MemoChart.Core;

public sealed record LegendAction(
    Guid Id,
    string Label,
    string ColorHex);
