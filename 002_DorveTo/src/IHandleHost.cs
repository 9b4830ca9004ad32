using System;

/// <summary>
/// A window holder that hands out its native view handle, which the Cocoa GL context
/// (SafeNativeHandle) attaches itself to.
/// </summary>
internal interface IHandleHost : INativeHandleHolder
{
    IntPtr GetHandle();
}
