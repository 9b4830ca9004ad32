/// <summary>
/// Header, a flag, four pointer-sized fields and a trailing int version.
/// </summary>
internal struct VersionedRecord
{
    public NativeEventType Header;
    public nint Pointer1;
    public bool Flag;
    public nint Pointer2;
    public nint Pointer3;
    public nint Pointer4;
    public int Version;
}
