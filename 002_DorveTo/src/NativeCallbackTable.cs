/// <summary>
/// Holds a header, a flag and eight pointer-sized fields; when marshalled, the default sequential
/// layout keeps this declaration order.
/// </summary>
internal struct NativeCallbackTable
{
    public NativeEventType Header;
    public nint Pointer1;
    public bool Flag;
    public nint Pointer2;
    public nint Pointer3;
    public nint Pointer4;
    public nint Pointer5;
    public nint Pointer6;
    public nint Pointer7;
    public nint Pointer8;
}
