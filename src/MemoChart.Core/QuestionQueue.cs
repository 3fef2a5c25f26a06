namespace MemoChart.Core;

/// <summary>Asks every cell once a round, in a random order; a wrongly answered cell is asked again.</summary>
public sealed class QuestionQueue
{
    private readonly IReadOnlyList<(int Row, int Col)> _cells;
    private readonly Random _random;
    private readonly Queue<(int Row, int Col)> _round = new();

    public QuestionQueue(IReadOnlyList<(int Row, int Col)> cells, Random random)
    {
        _cells = cells;
        _random = random;
    }

    public (int Row, int Col) Next()
    {
        if (_round.Count == 0)
        {
            var order = _cells.ToArray();
            _random.Shuffle(order);
            foreach (var cell in order) _round.Enqueue(cell);
        }

        return _round.Dequeue();
    }

    /// <summary>Puts the cell at the end of the current round.</summary>
    public void RequeueWrong((int Row, int Col) cell) => _round.Enqueue(cell);
}
