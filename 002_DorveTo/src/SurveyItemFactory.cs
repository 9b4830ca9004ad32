using System.Collections.Generic;
using System.Linq;

internal static class SurveyItemFactory
{
    #region Public Static Methods

    /// <summary>
    /// Returns null if the outline or any hole cannot form a ring, or if any hole vertex falls
    /// outside the outline. A null holes sequence means no holes.
    /// </summary>
    public static ElementGroup CreateElementGroup( ItemSequence outline, IEnumerable< ItemSequence > holes )
    {
	outline = GeometryExtensions5.BuildRing( outline );
	if ( outline == null )
	{
	    return null;
	}

	var ringHoles = new List< ItemSequence >();
	if ( holes != null )
	{
	    // Invalid holes map to null here and are rejected in the loop below, so one bad hole fails
	    // the whole group.
	    ringHoles = holes.Select( hole => GeometryExtensions5.BuildRing( hole ) ).
		ToList();
	}

	// The outline is converted to a polygon once so it can be reused for every hole vertex test.
	var outlinePolygon = GeometryExtensions5.ToPolygon( outline );
	foreach ( var hole in ringHoles )
	{
	    if ( hole == null )
	    {
		return null;
	    }

	    // The test uses a tolerance, so hole vertices lying on or just outside the outline edge
	    // still pass.
	    if ( hole.Any< Vector32 >( vertex => !GeometryExtensions5.ContainsPointWithTolerance( outlinePolygon, GeometryHelper.ToPoint2D( vertex ) ) ) )
	    {
		return null;
	    }
	}

	return new ElementGroup( outline, ringHoles );
    }

    /// <summary>
    /// Same rules as CreateElementGroup, but the containment test has no tolerance, so vertices on
    /// the boundary may be rejected.
    /// </summary>
    public static ItemGroup CreateItemGroup( ReadOnlyPointList outline, IEnumerable< ReadOnlyPointList > holes )
    {
	outline = GeometryExtensions5.BuildPolygon( outline );
	if ( outline == null )
	{
	    return null;
	}

	var polygonHoles = new List< ReadOnlyPointList >();
	if ( holes != null )
	{
	    polygonHoles = holes.Select( hole => GeometryExtensions5.BuildPolygon( hole ) ).
		ToList();
	}

	foreach ( var hole in polygonHoles )
	{
	    if ( hole == null )
	    {
		return null;
	    }

	    if ( hole.Any< Point2D >( point => !GeometryExtensions5.ContainsPoint( outline, point ) ) )
	    {
		return null;
	    }
	}

	return new ItemGroup( outline, polygonHoles );
    }

    public static ItemGroup ToItemGroup( this ElementGroup group )
    {
	var outline = GeometryExtensions5.ToPolygon( group.GetLeader() );
	var holes = group.GetMembers().
	    Select( member => GeometryExtensions5.ToPolygon( member ) ).
	    ToList();
	return new ItemGroup( outline, holes );
    }

    /// <summary>
    /// The area is the outline area minus each hole's area, e.g. 100 minus holes of 10 and 5 gives
    /// 85. This assumes the holes do not overlap.
    /// </summary>
    public static double GetArea( this ItemGroup group )
    {
	var area = GeometryExtensions5.ComputeArea( group.GetPrimary() );
	foreach ( var hole in group.GetItems() )
	{
	    area -= GeometryExtensions5.ComputeArea( hole );
	}

	return area;
    }

    public static ItemGroup ToItemGroup( this ReadOnlyPointList outline )
    {
	return SurveyItemFactory.CreateItemGroup( outline, null );
    }

    public static ElementGroup ToElementGroup( this ItemSequence outline )
    {
	return SurveyItemFactory.CreateElementGroup( outline, null );
    }

    /// <summary>
    /// A point inside any hole counts as outside the group.
    /// </summary>
    public static bool Contains( this ItemGroup group, Point2D point )
    {
	if ( !GeometryExtensions5.ContainsPoint( group.GetPrimary(), point ) )
	{
	    return false;
	}

	if ( group.GetItems().Any( hole => GeometryExtensions5.ContainsPoint( hole, point ) ) )
	{
	    return false;
	}

	return true;
    }

    /// <summary>
    /// The outline is always first, followed by the holes in their stored order.
    /// </summary>
    public static List< ReadOnlyPointList > GetRings( this ItemGroup group )
    {
	var rings = new List< ReadOnlyPointList >();
	rings.Add( group.GetPrimary() );
	rings.AddRange( group.GetItems() );
	return rings;
    }

    public static List< ItemSequence > GetRings( this ElementGroup group )
    {
	var rings = new List< ItemSequence >();
	rings.Add( group.GetLeader() );
	rings.AddRange( group.GetMembers() );
	return rings;
    }

    #endregion Public Static Methods
}
