using System;

/// <summary>
/// Stand-in for the Windows raw-input HID (joystick and gamepad) driver: it consumes no raw input
/// and reports no device at any index.
/// </summary>
internal sealed class RawHidDriver : IIndexedLookup
{
    internal RawHidDriver(IntPtr window)
    {
    }

    /// <summary>
    /// Returns true when the raw input was consumed.
    /// </summary>
    internal bool ProcessEvent(IntPtr rawInput)
    {
        return false;
    }

    /// <summary>
    /// Re-reads the attached devices after a device change.
    /// </summary>
    internal void RefreshDevices()
    {
    }

    public DeviceState GetPoint(int index)
    {
        return default(DeviceState);
    }

    public DeviceInfo2 GetItem(int index)
    {
        return default(DeviceInfo2);
    }

    public Guid GetIdentifier(int index)
    {
        return Guid.Empty;
    }
}
