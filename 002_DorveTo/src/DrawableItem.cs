using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// A feature read by an importer: its coordinate system, a reference point for detecting that
/// system, the layer it goes to, its bounds, and a visitor entry point.
/// </summary>
internal interface DrawableItem
{
	CompoundCoordinateSystem GetCoordinateSystem();

	void AssignCoordinateSystem(CompoundCoordinateSystem coordinateSystem);

	Point2D GetReferencePoint();

	string GetLayer();

	Rectangle2 GetBounds();

	void Accept(IFeatureVisitor visitor);
}
