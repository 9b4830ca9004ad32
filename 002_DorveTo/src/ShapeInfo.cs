/// <summary>
/// Read-only holder of a ReadOnlyPointList and a list of PointPair2 items.
/// </summary>
internal sealed class ShapeInfo
{
	private readonly ReadOnlyPointList style;

	private readonly System.Collections.Generic.IReadOnlyList<PointPair2> items;

	public ReadOnlyPointList GetStyle()
	{
		return style;
	}

	public System.Collections.Generic.IReadOnlyList<PointPair2> GetItems()
	{
		return items;
	}
}
