/*
 * Reads structs out of the native memory block behind a handle by index, and frees that block
 * through the native API when the handle is released. Elements are assumed to sit one after
 * another, each padded to a multiple of the pointer size.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal sealed class NativeResourceHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    private NativeResourceHandle()
        : base(true)
    {
    }

    [SecurityCritical]
    internal unsafe T ReadStructAt<T>(uint index) where T : struct
    {
        uint elementSize = checked((uint)Marshal.SizeOf(typeof(T)));
        // Rounds the element size up to the pointer size. For example, a 12-byte struct with
        // 8-byte pointers gets remainder 4 and becomes 16, so index 3 reads at base + 48. Overflow
        // throws through checked.
        long remainder = elementSize % UIntPtr.Size;
        if (remainder != 0L)
        {
            elementSize = checked(elementSize + (uint)(UIntPtr.Size - remainder));
        }

        var basePointer = new UIntPtr(handle.ToPointer());
        var elementPointer = new UIntPtr(checked(basePointer.ToUInt64() + elementSize * index));
        return (T)Marshal.PtrToStructure(new IntPtr(elementPointer.ToPointer()), typeof(T));
    }

    protected override bool ReleaseHandle()
    {
        // Only a Success status counts as released.
        return Interop.NativeApi.ReleaseNativeHandle(handle) == Interop.NativeStatus.Success;
    }
}
