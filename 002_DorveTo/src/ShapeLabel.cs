/*
 * Immutable label data for a drawn shape. It holds text, font, colour, measured geometry, optional
 * material and price figures, a reference name and an optional image. Every value is fixed by the
 * single constructor and read back through getters, with Color and Height as read-only properties
 * instead.
 */
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// There are no setters, so changing any value means building a new label.
/// </summary>
internal sealed class ShapeLabel
{
	/**************************************************************************************************************/
	private readonly string title;
	private readonly string subtitle;
	/// <summary>
	/// Density, mass, unit price and total price are nullable so a label can leave any of them
	/// unset (the material may have no density or no price).
	/// </summary>
	private readonly double? density;
	private readonly double? mass;
	private readonly double? unitPrice;
	private readonly double? totalPrice;
	private readonly Color color;
	/// <summary>
	/// Area, volume and height are not nullable, so unlike density or prices they always carry a
	/// number, zero included.
	/// </summary>
	private readonly double area;
	private readonly string fontName;
	private readonly double volume;
	private readonly double height;
	private readonly string referenceName;
	private readonly string imagePath;
	/// <summary>
	/// Nullable: a label without a pile image has no edge length.
	/// </summary>
	private readonly double? imageEdge;

	//=================================================================================================================
	public ShapeLabel(
		string title, 
		string subtitle, 
		double? density, 
		double? mass, 
		double? unitPrice, 
		double? totalPrice,
		Color color, 
		double area, 
		string fontName,
		double volume, 
		double height,
		string referenceName,
		string imagePath,
		double? imageEdge)
	{
		// The constructor performs no checks, so null strings, null nullable values and negative
		// numbers are stored exactly as passed.
		this.title = title;
		this.subtitle = subtitle;
		this.density = density;
		this.mass = mass;
		this.unitPrice = unitPrice;
		this.totalPrice = totalPrice;
		this.color = color;
		this.area = area;
		this.fontName = fontName;
		this.volume = volume;
		this.height = height;
		this.referenceName = referenceName;
		this.imagePath = imagePath;
		this.imageEdge = imageEdge;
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

	/// <summary>
	/// Returns null when the label was built without a density. The same holds for mass, unit price
	/// and total price.
	/// </summary>
	public double? GetDensity()
	{
		return density;
	}

	public double? GetMass()
	{
		return mass;
	}

	public double? GetUnitPrice()
	{
		return unitPrice;
	}

	public double? GetTotalPrice()
	{
		return totalPrice;
	}

	/// <summary>
	/// Colour and height are read through property syntax, while all the other values use Get
	/// methods.
	/// </summary>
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

	public double GetVolume()
	{
		return volume;
	}

	public double Height
	{
		get { return height; }
	}

	public string GetReferenceName()
	{
		return referenceName;
	}

	public string GetImagePath()
	{
		return imagePath;
	}

	/// <summary>
	/// Null here means the label was created with no image edge length.
	/// </summary>
	public double? GetImageEdge()
	{
		return imageEdge;
	}
}
