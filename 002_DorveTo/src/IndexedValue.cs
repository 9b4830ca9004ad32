/// <summary>
/// Pairs an int index with a ValueKind and keeps a private int field after them.
/// </summary>
internal struct IndexedValue
{
    public int Index;
    public ValueKind Value;
    private int _reserved;
}
