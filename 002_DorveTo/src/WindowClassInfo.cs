/*
 * Sequential, auto-charset layout of the Win32 extended window-class structure, used to describe a
 * window class through interop.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct WindowClassInfo
{
    public UInt32 Size;

    public WindowClassStyles Style;

    [MarshalAs(UnmanagedType.FunctionPtr)]
    public NativeCallback5 WindowProcedure;

    public Int32 ClassExtraBytes;

    public Int32 WindowExtraBytes;

    public IntPtr Instance;

    public IntPtr Icon;

    public IntPtr Cursor;

    public IntPtr Background;

    public IntPtr MenuName;

    public IntPtr ClassName;

    public IntPtr SmallIcon;

    /// <summary>
    /// Marshalled byte size, computed once, for the Size field.
    /// </summary>
    public static UInt32 StructSize = (UInt32) Marshal.SizeOf((Object) default(WindowClassInfo));
}
