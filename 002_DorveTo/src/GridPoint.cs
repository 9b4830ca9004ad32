/// <summary>
/// Holds a 2D point as CGFloat x and y, and converts implicitly in both directions with
/// System.Drawing.PointF.
/// </summary>
internal struct GridPoint
{
	public CGFloat x;

	public CGFloat y;
	public static implicit operator GridPoint(System.Drawing.PointF a)
	{
		GridPoint c = new GridPoint() { x = (CGFloat)a.X, y = (CGFloat)a.Y };
		return c;
	}

	public static implicit operator System.Drawing.PointF(GridPoint a)
	{
		return new System.Drawing.PointF((float)a.x, (float)a.y);
	}
}
