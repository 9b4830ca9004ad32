/// <summary>
/// The priority with which a map tile is fetched; PriorityComparer puts the higher ones first.
/// </summary>
internal sealed class TilePriority
{
    private readonly int priority;

    public TilePriority(int priority)
    {
        this.priority = priority;
    }

    public int GetPriority()
    {
        return priority;
    }
}
