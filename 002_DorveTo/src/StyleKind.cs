/// <summary>
/// Whether a native key or button event reports a release or a press.
/// </summary>
internal enum StyleKind : byte
{
    Released = 0,
    Pressed = 1
}
