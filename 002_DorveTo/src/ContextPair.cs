/// <summary>
/// Holds a Vector32 and an ExportPipeline together. Both are set once in the constructor and
/// returned unchanged by the two getters.
/// </summary>
internal sealed class ContextPair
{
    private readonly Vector32 first;
    private readonly ExportPipeline second;

    public ContextPair(Vector32 first, ExportPipeline second)
    {
        this.first = first;
        this.second = second;
    }

    public Vector32 GetFirst()
    {
        return first;
    }

    public ExportPipeline GetSecond()
    {
        return second;
    }
}
