/// <summary>
/// The symbol that a point marker is drawn with.
/// </summary>
internal enum ColorValue
{
    Crosshair,
    CrossRotated,
    Circle,
    MaximumChannel,
    Outline,
    Filled
}
