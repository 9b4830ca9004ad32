/// <summary>
/// The direction in which a joystick hat is pushed.
/// </summary>
internal enum HatDirection
{
    Centered,
    Up,
    UpRight,
    Right,
    DownRight,
    Down,
    DownLeft,
    Left,
    UpLeft
}
