/// <summary>
/// Where a text label sits across its anchor point.
/// </summary>
internal enum FontStyle
{
    Left,
    Center,
    Right
}
