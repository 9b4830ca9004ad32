/// <summary>
/// Immutable pair of a string and a boolean, set once in the constructor.
/// </summary>
internal sealed class TextFlag
{
    private readonly string m_text;
    private readonly bool m_flag;

    public TextFlag(string text, bool flag)
    {
        m_text = text;
        m_flag = flag;
    }

    public string GetText()
    {
        return m_text;
    }

    public bool GetFlag()
    {
        return m_flag;
    }
}
