/// <summary>
/// Rectangle edges stored as four unsigned 16-bit values.
/// </summary>
internal struct ShortQuad {
    public ushort Left;
    public ushort Top;
    public ushort Right;
    public ushort Bottom;
}
