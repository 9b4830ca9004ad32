/// <summary>
/// Where a text label sits along the vertical through its anchor point.
/// </summary>
internal enum ITextStyle
{
    Top,
    Center,
    Bottom
}
