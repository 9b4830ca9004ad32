/// <summary>
/// Linked node carrying a source cursor, a weight and three scaled points; ToString formats the
/// source data's index.
/// </summary>
sealed class NodeEntry
{
    public Cursor2 Source;
    public double weight;
    public ScaledPoint primary;
    public ScaledPoint secondary;
    public ScaledPoint tertiary;
    public NodeEntry next;

    public override string ToString() => string.Format(StringResolver.ResolveString(-1973031653), Source.Data.Index);
}
