/// <summary>
/// Eight signed 16-bit components in order, sixteen bytes in all, numbered zero through seven.
/// </summary>
internal struct ShortVector
{
    public short Component0;
    public short Component1;
    public short Component2;
    public short Component3;
    public short Component4;
    public short Component5;
    public short Component6;
    public short Component7;
}
