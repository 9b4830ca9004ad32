/// <summary>
/// Supplies rendering parameters: brushes, opacity, three Vector34 colors, line width, position,
/// font, sizes, far plane, and pens or styles for a given point or rectangle.
/// </summary>
internal interface IRenderSettings2
{
	BrushValue GetForeground();

	BrushValue GetBackground();

	float GetOpacity();

	Vector34 GetPrimaryColor();

	Vector34 GetSecondaryColor();

	Vector34 GetAccentColor();

	float GetLineWidth();

	Vector34 GetPosition();

	Quaternion2 GetFont();

	int GetWidth();

	int GetMarginY();

	float GetTextSize();

	float GetFarPlane();

	LocatedFeature GetStyleFor(Point22 point);

	TetraFacets GetDefaultPen();

	TetraFacets GetPenFor(Rectangle2 rectangle);
}
