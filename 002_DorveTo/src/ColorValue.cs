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
    Filled,
    // The keys of the marker texture's eight layers (SkyboxTexture).
    White,
    Black,
    Green,
    Red,
    Blue,
    Yellow,
    Cyan,
    Magenta
}
