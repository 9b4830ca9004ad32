/// <summary>
/// The handle owns its block: the marshaller builds it empty and it frees the block when
/// released.
/// </summary>
internal sealed partial class NativeMemoryHandle
{
    private NativeMemoryHandle() : base(true)
    {
    }
}
