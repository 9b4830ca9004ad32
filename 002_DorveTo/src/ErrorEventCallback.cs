/// <summary>
/// Receives a raw handle and a NativeErrorEvent by reference, and returns an int.
/// </summary>
internal delegate int ErrorEventCallback(
    nint handle,
    ref NativeErrorEvent errorEvent);
