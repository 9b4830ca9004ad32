/// <summary>
/// Winapi-convention native callback that receives a device context, event data, event and object
/// ids, hook flags and raw wParam and lParam.
/// </summary>
[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
internal delegate void DeviceEventCallback(
    NativeDeviceContext context,
    NativeEventData eventData,
    int eventId,
    NativeHookFlags flags,
    int objectId,
    nint wParam,
    nint lParam);
