/// <summary>
/// How a pointer crossing or focus change came about (X11's NotifyNormal, NotifyGrab, NotifyUngrab
/// and NotifyWhileGrabbed), the mode field of a <see cref="NativeFocusEvent"/>; window callbacks
/// pass their object id in the same 32 bits.
/// </summary>
internal enum NativeWindowFlags
{
    Normal = 0,
    Grab = 1,
    Ungrab = 2,
    WhileGrabbed = 3
}
