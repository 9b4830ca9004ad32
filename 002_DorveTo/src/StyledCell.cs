/// <summary>
/// A grid cell with a GamepadButton style; its flagged state is stored in the base class under the
/// current style as key.
/// </summary>
internal sealed class StyledCell : GridCell
{
private GamepadButton style;

public StyledCell(int column, int row, GamepadButton style, bool flagged) : base(column, row)
{
// The style must be set first, because SetFlagged keys the flag by it.
SetStyle(style);
SetFlagged(flagged);
}

public GamepadButton GetStyle()
{
return this.style;
}

internal void SetStyle(GamepadButton value)
{
this.style = value;
}

public bool IsFlagged()
{
return GetFlag(GetStyle()) == ToggleKind.On;
}

internal void SetFlagged(bool value)
{
SetFlag(GetStyle(), value ? ToggleKind.On : ToggleKind.Off);
}
}
