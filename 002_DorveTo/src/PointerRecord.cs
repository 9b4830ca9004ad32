/// <summary>
/// Header, a flag and four pointer-sized fields in sequential order.
/// </summary>
internal struct PointerRecord
{
    public NativeEventType Header;
    public nint Pointer1;
    public bool Flag;
    public nint Pointer2;
    public nint Pointer3;
    public nint Pointer4;
}
