/// <summary>
/// Collects three independent lists of survey geometry: routes, waypoints and markers. Each list
/// can only be appended to, one item or a sequence at a time, and is exposed only as a read-only
/// view.
/// </summary>
internal sealed class SurveyPlan
{
	private readonly System.Collections.Generic.List<Point2D> routes = new System.Collections.Generic.List<Point2D>();
	private readonly System.Collections.Generic.List<PointPair2> waypoints = new System.Collections.Generic.List<PointPair2>();
	private readonly System.Collections.Generic.List<ReadOnlyPointList> markers = new System.Collections.Generic.List<ReadOnlyPointList>();

	public SurveyPlan ()
	{
	}

	/// <summary>
	/// AsReadOnly wraps the live list rather than copying it, so a view taken earlier also shows
	/// items added later.
	/// </summary>
	public System.Collections.Generic.IReadOnlyCollection<Point2D> GetRoutes()
	{
		return routes.AsReadOnly();
	}

	public System.Collections.Generic.IReadOnlyCollection<PointPair2> GetWaypoints()
	{
		return waypoints.AsReadOnly();
	}

	public System.Collections.Generic.IReadOnlyCollection<ReadOnlyPointList> GetMarkers()
	{
		return markers.AsReadOnly();
	}

	public void AddRoute(Point2D route)
	{
		routes.Add(route);
	}

	public void AddRoutes(System.Collections.Generic.IEnumerable<Point2D> routes1)
	{
		// AddRange throws ArgumentNullException on a null sequence and leaves the list unchanged.
		routes.AddRange(routes1);
	}

	public void AddWaypoint(PointPair2 waypoint)
	{
		waypoints.Add(waypoint);
	}

	public void AddWaypoints(System.Collections.Generic.IEnumerable<PointPair2> items)
	{
		waypoints.AddRange(items);
	}

	public void AddMarker(ReadOnlyPointList marker)
	{
		markers.Add(marker);
	}

	public void AddMarkers(System.Collections.Generic.IEnumerable<ReadOnlyPointList> items)
	{
		markers.AddRange(items);
	}
}
