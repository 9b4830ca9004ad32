/// <summary>
/// Four 16-bit unsigned channels stored in order, eight bytes in all.
/// </summary>
internal struct ColorQuad
{
    public ushort Channel0;
    public ushort Channel1;
    public ushort Channel2;
    public ushort Channel3;
}
