/// <summary>
/// A binary node: its bytes and the BSON binary subtype written before them.
/// </summary>
internal sealed class BinaryValue : BoundValue
{
    private readonly byte subtype;

    public BinaryValue(byte[] value, byte subtype) : base(value, NodeKind.Binary)
    {
        this.subtype = subtype;
    }

    public byte GetSubtype()
    {
        return subtype;
    }
}
