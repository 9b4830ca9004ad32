/*
 * Registers Objective-C selector names with the runtime through libobjc's sel_registerName and
 * keeps the handles in static fields. Each field is set once, when the class is first used, so
 * callers reuse the handle without registering again.
 */
using System.Runtime.InteropServices;

internal static class ObjcSelectors
{
    /// <summary>
    /// sel_registerName returns the existing selector when the name is already registered.
    /// </summary>
    [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "sel_registerName")]
    public static extern nint RegisterSelector(string name);

    public static readonly nint AllocSelector = RegisterSelector("alloc");
    public static readonly nint InitSelector = RegisterSelector("init");
    public static readonly nint SelectorHandle1 = RegisterSelector(StringResolver.ResolveString(-1973085826));
    public static readonly nint SelectorHandle2 = RegisterSelector(StringResolver.ResolveString(-1973085947));
    public static readonly nint SelectorHandle3 = RegisterSelector(StringResolver.ResolveString(-1973085922));
    public static readonly nint SelectorHandle4 = RegisterSelector(StringResolver.ResolveString(-1973085918));
    public static readonly nint SelectorHandle5 = RegisterSelector(StringResolver.ResolveString(-1973201419));
    public static readonly nint SelectorHandle6 = RegisterSelector(StringResolver.ResolveString(-1973085897));
}
