namespace MemoChart.Core;

/// <summary>The actions a chart is painted with, in the order they were added.</summary>
public sealed class Legend
{
    private readonly List<LegendAction> _actions = new();

    public IReadOnlyList<LegendAction> Actions => _actions;

    public void Add(LegendAction action) => _actions.Add(action);

    /// <summary>Puts a renamed or recoloured action in the place of the one with its Id.</summary>
    public void Replace(LegendAction action)
    {
        var index = _actions.FindIndex(a => a.Id == action.Id);
        if (index >= 0) _actions[index] = action;
    }

    public void Remove(Guid id) => _actions.RemoveAll(a => a.Id == id);
}
