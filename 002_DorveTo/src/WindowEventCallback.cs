/// <summary>
/// Winapi-convention native callback receiving a window handle, device context, event and object
/// ids, message kind and raw wParam and lParam. It follows the same seven-slot shape as the cursor
/// and device callbacks.
/// </summary>
[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
internal delegate void WindowEventCallback(
    NativeWindowHandle window,
    NativeDeviceContext2 context,
    int eventId,
    NativeMessageKind kind,
    int objectId,
    nint wParam,
    nint lParam);
