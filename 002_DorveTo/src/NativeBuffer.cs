/// <summary>
/// Unsafe layout: a length, a pointer to NativeMeshHeader pointers, and a char pointer.
/// </summary>
internal unsafe struct NativeBuffer
{
    public int Length;
    public NativeMeshHeader** Pointers;
    public char* Chars;
}
