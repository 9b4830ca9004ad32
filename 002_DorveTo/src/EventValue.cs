/// <summary>
/// The target of one gamepad mapping entry: a gamepad axis (ButtonFlags) or a gamepad button
/// (EntryFlags). GetKind tells which of the two the entry holds.
/// </summary>
internal struct EventValue
{
    private DisplayKind kind;
    private ButtonFlags buttons;
    private EntryFlags flags;

    public EventValue(ButtonFlags axis)
    {
        this = default(EventValue);
        kind = DisplayKind.Axis;
        buttons = axis;
    }

    public EventValue(EntryFlags button)
    {
        this = default(EventValue);
        kind = DisplayKind.Button;
        flags = button;
    }

    public DisplayKind GetKind()
    {
        return kind;
    }

    public ButtonFlags GetButtons()
    {
        return buttons;
    }

    public EntryFlags GetFlags()
    {
        return flags;
    }
}
