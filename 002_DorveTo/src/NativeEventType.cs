/// <summary>
/// X11 event type codes read from the native event union.
/// </summary>
internal enum NativeEventType
{
    ConfigureNotify = 22,
    ResizeRequest = 25,
    PropertyNotify = 28
}
