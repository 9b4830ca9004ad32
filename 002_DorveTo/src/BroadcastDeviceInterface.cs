using System;
using System.Runtime.InteropServices;

/// <summary>
/// The device-interface filter passed to RegisterDeviceNotification (DEV_BROADCAST_DEVICEINTERFACE):
/// its own size, the filter kind and the interface class. The reserved field and the name keep the
/// native layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct BroadcastDeviceInterface
{
    internal int size;
    internal DeviceBroadcastType deviceType;
    private int reserved;
    internal Guid classGuid;
    private char name;
}
