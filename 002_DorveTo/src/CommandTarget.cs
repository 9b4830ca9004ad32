using System;
using System.Runtime.InteropServices;

/// <summary>
/// Declaration of the Windows OLE command target interface (IOleCommandTarget) of a browser
/// document, through which the sign-in dialog sets the page zoom. QueryStatus is declared only
/// to hold its place in the interface's method table.
/// </summary>
[ComImport]
[Guid("B722BCCB-4E68-101B-A2BC-00AA00404770")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface CommandTarget
{
    [PreserveSig]
    int QueryStatus(IntPtr commandGroup, int commandCount, IntPtr commands, IntPtr commandText);

    [PreserveSig]
    int Exec(IntPtr commandGroup, int commandId, int options, [In, MarshalAs(UnmanagedType.LPArray)] object[] input, IntPtr output);
}
