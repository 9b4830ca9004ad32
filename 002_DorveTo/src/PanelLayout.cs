/// <summary>
/// Immutable holder for two BrushValue corners, a width and height, a Point22 anchor and two
/// margins, all fixed in the constructor and read through getters and two properties. Parameters
/// map by position: orientation becomes the anchor, zenith the left margin, and tilt the top
/// margin.
/// </summary>
internal sealed class PanelLayout
{
	private readonly BrushValue topLeft;

	private readonly BrushValue bottomRight;

	private readonly float width;

	private readonly float height;

	private readonly Point22 anchor;

	private readonly float leftMargin;

	private readonly float topMargin;

	public PanelLayout(BrushValue pointXAndElevation, BrushValue pointYAndAspect, float width, float height, Point22 orientation, float zenith, float tilt)
	{
		topLeft = pointXAndElevation;
		bottomRight = pointYAndAspect;
		this.width = width;
		this.height = height;
		anchor = orientation;
		leftMargin = zenith;
		topMargin = tilt;
	}

	public BrushValue GetTopLeft()
	{
		return topLeft;
	}

	public BrushValue GetBottomRight()
	{
		return bottomRight;
	}

	public float Width => width;

	public float Height => height;

	public Point22 GetAnchor()
	{
		return anchor;
	}

	public float GetLeftMargin()
	{
		return leftMargin;
	}

	public float GetTopMargin()
	{
		return topMargin;
	}
}
