/// <summary>
/// Value type holding four integers that are fixed at construction; ZIndex is a property, while
/// Left, Top and Height are methods. ToString fills a format string fetched from StringResolver
/// with Left, Top, ZIndex and Height, in that order.
/// </summary>
internal struct RenderRect
{
    private readonly int _left;
    private readonly int _top;
    private readonly int _zIndex;
    private readonly int _height;

    public RenderRect(int left, int top, int zIndex, int height)
    {
        _left = left;
        _top = top;
        _zIndex = zIndex;
        _height = height;
    }

    public readonly int Left()
    {
        return _left;
    }

    public readonly int Top()
    {
        return _top;
    }

    public readonly int ZIndex
    {
        get { return _zIndex; }
    }

    public readonly int Height()
    {
        return _height;
    }

    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973027746), Left(), Top(), ZIndex, Height());
    }
}
