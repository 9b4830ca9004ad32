/// <summary>
/// The window host's state: normal, minimized, maximized or covering the screen.
/// </summary>
internal enum WindowStateKind
{
    Normal,
    Minimized,
    Maximized,
    Fullscreen
}
