/// <summary>
/// Where a pointer crossing or focus change happened relative to the window (X11's NotifyAncestor
/// to NotifyDetailNone), the detail field of a <see cref="NativeFocusEvent"/>.
/// </summary>
internal enum NativeIconInfo
{
    Ancestor = 0,
    Virtual = 1,
    Inferior = 2,
    Nonlinear = 3,
    NonlinearVirtual = 4,
    Pointer = 5,
    PointerRoot = 6,
    None = 7
}
