/*
 * Wraps a BCrypt algorithm provider handle so the runtime closes it through
 * BCryptCloseAlgorithmProvider with flags 0. Zero and -1 count as invalid handles, and a release
 * succeeds only on a Success status.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal sealed class SafeAlgorithmHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    /// <summary>
    /// Passing true to the base constructor marks the handle as owned, so ReleaseHandle runs when
    /// it is disposed or finalized.
    /// </summary>
    private SafeAlgorithmHandle() : base(true)
    {
    }

    [DllImport("bcrypt.dll", EntryPoint = "BCryptCloseAlgorithmProvider")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    private static extern NativeMethods.NativeStatus CloseAlgorithmProvider(IntPtr algorithm, int flags);

    protected override bool ReleaseHandle()
    {
        return CloseAlgorithmProvider(handle, 0) == NativeMethods.NativeStatus.Success;
    }
}
