/// <summary>
/// Immutable pair of a name and an integer count, set once in the constructor.
/// </summary>
internal sealed class NamedCount
{
    private readonly string m_name;
    private readonly int m_count;

    public NamedCount(string name, int count)
    {
        m_name = name;
        m_count = count;
    }

    public string GetName()
    {
        return m_name;
    }

    public int GetCount()
    {
        return m_count;
    }
}
