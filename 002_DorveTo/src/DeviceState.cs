/// <summary>
/// The state of one game controller or joystick as last read: connection, axes, buttons, hats
/// and the time of the last event.
/// </summary>
internal unsafe struct DeviceState
{
    private const int AxisCount = 64;
    private const int HatCount = 4;

    private fixed short axes[AxisCount];
    private fixed byte hats[HatCount];
    private long buttons;
    private int timestamp;
    private bool isConnected;

    public void SetConnected(bool value)
    {
        isConnected = value;
    }

    /// <summary>
    /// Axes past the first 64 are not kept.
    /// </summary>
    public void SetAxis(int index, short value)
    {
        if (index >= 0 && index < AxisCount)
        {
            axes[index] = value;
        }
    }

    /// <summary>
    /// Buttons past the first 64 are not kept.
    /// </summary>
    public void SetButton(int index, bool pressed)
    {
        if (index >= 0 && index < 64)
        {
            buttons = pressed ? buttons | (1L << index) : buttons & ~(1L << index);
        }
    }

    public void SetHat(ControlId hat, AccessMode position)
    {
        int index = (int)hat;
        if (index >= 0 && index < HatCount)
        {
            hats[index] = (byte)position.GetMode();
        }
    }

    public void SetTimestamp(int value)
    {
        timestamp = value;
    }

    public bool IsActive()
    {
        return isConnected;
    }

    public int GetPacket()
    {
        return timestamp;
    }

    /// <summary>
    /// Axes past the first 64 read as zero.
    /// </summary>
    public short GetAxis(int index)
    {
        return index >= 0 && index < AxisCount ? axes[index] : (short)0;
    }

    public ToggleKind GetButton(int index)
    {
        return index >= 0 && index < 64 && (buttons & (1L << index)) != 0 ? ToggleKind.On : ToggleKind.Off;
    }

    public AccessMode GetHat(ControlId hat)
    {
        int index = (int)hat;
        return new AccessMode(index >= 0 && index < HatCount ? (HatDirection)hats[index] : HatDirection.Centered);
    }
}
