/*
 * Stores native function pointers for two callback delegates in a class with sequential layout so
 * that it can be passed to unmanaged code. Both delegates are required.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class HookConfig
{
    internal readonly IntPtr progressDelegate;
    internal readonly IntPtr transformDelegate;

    public HookConfig(NativeIntCallback p, NativeCallback t)
    {
        if (p == null || t == null)
        {
            throw new ArgumentNullException();
        }
        this.progressDelegate = Marshal.GetFunctionPointerForDelegate(p);
        this.transformDelegate = Marshal.GetFunctionPointerForDelegate(t);

    }
}
