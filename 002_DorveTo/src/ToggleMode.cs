/// <summary>
/// How a toggle setting changes its state.
/// </summary>
internal enum ToggleMode
{
}
