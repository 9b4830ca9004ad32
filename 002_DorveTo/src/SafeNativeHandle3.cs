using System;

/// <summary>
/// A native handle made from a raw pointer, as NullHandleFactory's providers hand it out.
/// </summary>
internal sealed unsafe class SafeNativeHandle3
{
    private readonly IntPtr pointer;

    public SafeNativeHandle3(void* pointer)
    {
        this.pointer = (IntPtr)pointer;
    }
}
