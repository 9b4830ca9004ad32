/*
 * Declares P/Invoke bindings to two user32 functions: one returns the process's window station
 * handle, and the other queries information about a user object.
 */
using System.Runtime.InteropServices;

internal static class WindowStationNative
{
    [DllImport("user32.dll", EntryPoint = "GetProcessWindowStation", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    public static extern nint GetProcessWindowStation();

    /// <summary>
    /// SetLastError lets the caller read the Win32 error code after a false return, and
    /// lengthNeeded receives the buffer size the call requires.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetUserObjectInformation", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe bool GetUserObjectInformation(nint handle, int index, void* info, uint length, ref uint lengthNeeded);
}
