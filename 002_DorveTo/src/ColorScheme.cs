/// <summary>
/// What a snap landed on, which sets the colour of the snap marker.
/// </summary>
internal enum ColorScheme
{
    Point,
    Vertex,
    Edge,
    Face,
    Line,
    Boundary,
    Custom,
    Editable
}
