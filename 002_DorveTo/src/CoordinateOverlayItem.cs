/*
 * Holds an overlay's title, optional EPSG code, description and compound coordinate system. It
 * exposes them through DrawableItem by explicit interface members. The reference point comes from
 * GetOrigin, the bounds from GetGrid and the layer from the description. Accept passes the visitor
 * to the subclass's ProcessCore.
 */
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal abstract class CoordinateOverlayItem : DrawableItem
{
	private readonly string m_Title;
	private readonly int? m_EpsgCode;
	private readonly string m_Description;
	private CompoundCoordinateSystem m_CoordinateSystem;

	public abstract Point2D GetOrigin();

	public abstract Rectangle2 GetGrid();

	protected abstract void ProcessCore(IFeatureVisitor visitor);

	protected CoordinateOverlayItem(string title, int? epsgCode, string description, CompoundCoordinateSystem coordinateSystem)
	{
		m_Title = title;
		m_EpsgCode = epsgCode;
		// A null description is stored as empty, so the layer name read through DrawableItem is
		// never null.
		m_Description = description ?? string.Empty;
		SetCoordinateSystem(coordinateSystem);
	}

	public string GetTitle() => m_Title;

	public int? GetEpsgCode() => m_EpsgCode;

	public string GetDescription() => m_Description;

	public CompoundCoordinateSystem GetCoordinateSystem() => m_CoordinateSystem;

	public void SetCoordinateSystem(CompoundCoordinateSystem coordinateSystem)
	{
		m_CoordinateSystem = coordinateSystem;
	}

	void DrawableItem.Accept(IFeatureVisitor visitor)
	{
		ProcessCore(visitor);
	}

	void DrawableItem.AssignCoordinateSystem(CompoundCoordinateSystem coordinateSystem) => SetCoordinateSystem(coordinateSystem);

	Point2D DrawableItem.GetReferencePoint() => GetOrigin();

	string DrawableItem.GetLayer() => GetDescription();

	Rectangle2 DrawableItem.GetBounds() => GetGrid();
}
