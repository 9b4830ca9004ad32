/*
 * P/Invoke bindings to the libc functions isatty, tcgetattr and tcsetattr with Cdecl calling; the
 * terminal attribute record is read through an out parameter and written back by ref.
 */
using System.Runtime.InteropServices;

internal sealed class NativeTerminal
{
    /// <summary>
    /// isatty returns a C int, and the I4 marshalling turns a nonzero result into true.
    /// </summary>
    [DllImport("libc", EntryPoint = "isatty", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I4)]
    public static extern bool IsATty(int fileDescriptor);

    [DllImport("libc", EntryPoint = "tcgetattr", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetTerminalAttributes(int fileDescriptor, out SurfaceStyleRecord attributes);

    [DllImport("libc", EntryPoint = "tcsetattr", CallingConvention = CallingConvention.Cdecl)]
    public static extern int SetTerminalAttributes(int fileDescriptor, TerminalAction action, ref SurfaceStyleRecord attributes);
}
