/// <summary>
/// How a marker is coloured when the markers are drawn in batches: from the colour map of its
/// mesh, or in the one colour that it carries.
/// </summary>
internal enum MarkerKind
{
    ColorMapped,
    Colored,

    // A marker given no colour of its own takes its colours from the colour map.
    Default = ColorMapped
}
