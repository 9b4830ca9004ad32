using System;
using System.Runtime.InteropServices;

/// <summary>
/// Looks up Objective-C classes by name in the macOS runtime.
/// </summary>
internal static class ModuleLoader
{
    [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_getClass")]
    public static extern IntPtr GetClass(string name);

    private static IntPtr classHandle;

    /// <summary>
    /// The autorelease pool class, looked up on first use.
    /// </summary>
    public static IntPtr ClassHandle
    {
        get
        {
            if (classHandle == IntPtr.Zero)
            {
                classHandle = GetClass("NSAutoreleasePool");
            }
            return classHandle;
        }
    }
}
