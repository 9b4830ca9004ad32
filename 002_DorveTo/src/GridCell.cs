using System;

/// <summary>
/// Event data for a place in the window (its two coordinates) with the pressed state of each
/// button; StyledCell and BoundedRange add the key and the range.
/// </summary>
internal abstract class GridCell : EventArgs
{
    private readonly int first;
    private readonly int second;
    private GamepadButton pressed;

    protected GridCell(int first, int second)
    {
        this.first = first;
        this.second = second;
    }

    protected ToggleKind GetFlag(GamepadButton button)
    {
        return (pressed & button) != 0 ? ToggleKind.On : ToggleKind.Off;
    }

    protected void SetFlag(GamepadButton button, ToggleKind value)
    {
        if (value == ToggleKind.On)
        {
            pressed |= button;
        }
        else
        {
            pressed &= ~button;
        }
    }
}
