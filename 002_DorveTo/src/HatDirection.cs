/// <summary>
/// The position of a controller's hat (direction pad).
/// </summary>
internal enum HatDirection : byte
{
    Centered = 0,
    Up,
    UpRight,
    Right,
    DownRight,
    Down,
    DownLeft,
    Left,
    UpLeft,
}
