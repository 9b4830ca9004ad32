/// <summary>
/// Plain struct pairing an int count with two pointer-sized native values.
/// </summary>
internal struct BufferDescriptor2
{
    public int Count;
    public nint Pointer1;
    public nint Pointer2;
}
