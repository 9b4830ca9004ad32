/// <summary>
/// The key part of a native key event (NativeSurfaceInfo2.Extra): the physical key position that
/// the windowing library reports, which KeyMapper turns into a KeyCode. It is the first field of
/// the native record, so the event's layout up to it is kept.
/// </summary>
internal struct NativeSurfaceExtra
{
    public ItemIdList KeyId;
}
