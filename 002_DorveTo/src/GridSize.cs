/// <summary>
/// A native size as macOS passes it (CGSize): a width and a height in native floating point
/// values, beside GridPoint; converting through SizeF narrows each to float.
/// </summary>
internal struct GridSize
{
	public CGFloat width;

	public CGFloat height;

	public static implicit operator GridSize(System.Drawing.SizeF a)
	{
		return new GridSize { width = (CGFloat)a.Width, height = (CGFloat)a.Height };
	}

	public static implicit operator System.Drawing.SizeF(GridSize a)
	{
		return new System.Drawing.SizeF((float)a.width, (float)a.height);
	}
}
