/*
 * A value type holding a position and a size that converts implicitly to and from
 * System.Drawing.RectangleF. Each conversion goes through the casts between GridPoint and PointF
 * and between GridSize and SizeF.
 */
using System.Drawing;

internal struct RectangleAdapter
{
    public GridPoint position;
    public GridSize size;

    public CGFloat Width
    {
        get { return size.width; }
    }

    public CGFloat Height
    {
        get { return size.height; }
    }

    public CGFloat GetX()
    {
        return position.x;
    }

    public CGFloat GetY()
    {
        return position.y;
    }

    public static implicit operator RectangleAdapter(RectangleF rectangle)
    {
        var result = default(RectangleAdapter);
        result.position = (GridPoint)rectangle.Location;
        result.size = (GridSize)rectangle.Size;
        return result;
    }

    public static implicit operator RectangleF(RectangleAdapter rectangle)
    {
        return new RectangleF((PointF)rectangle.position, (SizeF)rectangle.size);
    }
}
