/// <summary>
/// An X11 key symbol, as XkbKeycodeToKeysym returns it (an unsigned long on 64-bit X11).
/// </summary>
internal enum KeySym : ulong
{
}
