/// <summary>
/// One snapshot of a mapped gamepad: whether it is active, the packet number of the reading, the
/// six axes and the pressed buttons. The default value is an inactive pad at rest.
/// </summary>
internal struct TileDefinition
{
    private bool isActive;
    private int packet;
    private EntryFlags buttons;
    private short leftX;
    private short leftY;
    private short leftTrigger;
    private short rightX;
    private short rightY;
    private short rightTrigger;

    internal void SetActive(bool value)
    {
        isActive = value;
    }

    internal void SetPacket(int value)
    {
        packet = value;
    }

    /// <summary>
    /// Sets every axis named in axes to value.
    /// </summary>
    internal void SetAxis(ButtonFlags axes, short value)
    {
        if ((axes & ButtonFlags.LeftX) != 0) leftX = value;
        if ((axes & ButtonFlags.LeftY) != 0) leftY = value;
        if ((axes & ButtonFlags.LeftTrigger) != 0) leftTrigger = value;
        if ((axes & ButtonFlags.RightX) != 0) rightX = value;
        if ((axes & ButtonFlags.RightY) != 0) rightY = value;
        if ((axes & ButtonFlags.RightTrigger) != 0) rightTrigger = value;
    }

    /// <summary>
    /// Presses or releases every button named in button.
    /// </summary>
    internal void SetButton(EntryFlags button, bool pressed)
    {
        if (pressed)
        {
            buttons |= button;
        }
        else
        {
            buttons &= ~button;
        }
    }
}
