/// <summary>
/// Internal fields: floats X and Y, a FloatPair, then width and height.
/// </summary>
internal struct Vertex
{
    internal float X;
    internal float Y;
    internal FloatPair Kind;
    internal float Width;
    internal float Height;
}
