/// <summary>
/// What one game controller or joystick has: its axis, button and hat counts, and whether it is
/// connected.
/// </summary>
internal struct DeviceInfo2
{
    private readonly int axisCount;
    private readonly int buttonCount;
    private readonly int hatCount;
    private bool isConnected;

    public DeviceInfo2(int axisCount, int buttonCount, int hatCount, bool isConnected)
    {
        this.axisCount = axisCount;
        this.buttonCount = buttonCount;
        this.hatCount = hatCount;
        this.isConnected = isConnected;
    }

    public void SetConnected(bool value)
    {
        isConnected = value;
    }

    public bool IsAttached()
    {
        return isConnected;
    }
}
