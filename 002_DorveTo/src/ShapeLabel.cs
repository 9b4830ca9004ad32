using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Immutable layout data for one label; every value is fixed at construction and exposed only
/// through getters, so a changed label needs a new instance.
/// </summary>
internal sealed class ShapeLabel
{
	/**************************************************************************************************************/
	private readonly string title;
	private readonly string subtitle;
	/// <summary>
	/// The four edges are nullable so a label can leave any side unset; nothing here checks that
	/// left is below right or top below bottom.
	/// </summary>
	private readonly double? left;
	private readonly double? top;
	private readonly double? right;
	private readonly double? bottom;
	private readonly Color color;
	private readonly double area;
	private readonly string fontName;
	private readonly double fontSize;
	private readonly double height;
	private readonly string tooltip;
	private readonly string hint;
	/// <summary>
	/// Nullable so a missing rotation stays distinct from an explicit zero angle.
	/// </summary>
	private readonly double? rotation;

	//=================================================================================================================
	public ShapeLabel(
		string title, 
		string subtitle, 
		double? left, 
		double? top, 
		double? right, 
		double? bottom,
		Color color, 
		double area, 
		string fontName,
		double fontSize, 
		double height,
		string tooltip,
		string hint,
		double? rotation)
	{
		this.title = title;
		this.subtitle = subtitle;
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
		this.color = color;
		this.area = area;
		this.fontName = fontName;
		this.fontSize = fontSize;
		this.height = height;
		this.tooltip = tooltip;
		this.hint = hint;
		this.rotation = rotation;
	}
	
	/**************************************************************************************************************/
	public string GetTitle()
	{
		return title;
	}

	public string GetSubtitle()
	{
		return subtitle;
	}

	public double? GetLeft()
	{
		return left;
	}

	public double? GetTop()
	{
		return top;
	}

	public double? GetRight()
	{
		return right;
	}

	public double? GetBottom()
	{
		return bottom;
	}

	public Color Color
	{
		get { return color; }
	}

	public double GetArea()
	{
		return area;
	}

	public string GetFontName()
	{
		return fontName;
	}

	public double GetFontSize()
	{
		return fontSize;
	}

	public double Height
	{
		get { return height; }
	}

	public string GetTooltip()
	{
		return tooltip;
	}

	public string GetHint()
	{
		return hint;
	}

	public double? GetRotation()
	{
		return rotation;
	}
}
