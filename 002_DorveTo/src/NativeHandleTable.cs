/// <summary>
/// Thirteen pointer-sized handle slots and no other fields, one slot per kind of native object,
/// from process and thread through job, port and token.
/// </summary>
internal struct NativeHandleTable
{
    public nint ProcessHandle;
    public nint ThreadHandle;
    public nint EventHandle;
    public nint MutexHandle;
    public nint SemaphoreHandle;
    public nint FileHandle;
    public nint PipeHandle;
    public nint SectionHandle;
    public nint KeyHandle;
    public nint TimerHandle;
    public nint JobHandle;
    public nint PortHandle;
    public nint TokenHandle;
}
