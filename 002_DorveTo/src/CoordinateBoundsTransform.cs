#nullable enable
using System.Linq;

/// <summary>
/// Reprojects axis-aligned bounding boxes between two coordinate systems given as definition
/// strings understood by GDAL's SpatialReference.
/// </summary>
internal static class CoordinateBoundsTransform
{
    #region Public Static Methods

    /// <summary>
    /// An empty source or target, or identical ones, returns the input unchanged; a failed
    /// transformation yields null instead of a box.
    /// </summary>
    public static Rectangle2 TransformBounds( Rectangle2 bounds, string source, string target )
    {
	// Z is fixed at 0 on both ends so the 3D envelope path can be reused for a flat rectangle.
	return (source == string.Empty) ||
	       (target == string.Empty) ||
	       (source == target)
	    ? bounds
	    : CoordinateBoundsTransform.TransformEnvelope( new Envelope( bounds.GetMinX(), bounds.GetMinY(), 0, bounds.GetMaxX(), bounds.GetMaxY(), 0 ), source, target ) is Envelope transformed
		? new Rectangle2( transformed.GetMinX(), transformed.GetMinY(), transformed.GetMaxX(), transformed.GetMaxY() )
		: null;
    }

    public static Envelope TransformEnvelope( Envelope bounds, string source, string target )
    {
	using ( var options = new OSGeo.OSR.CoordinateTransformationOptions() )
	{
	    // Ballpark transformations let GDAL fall back to an approximate operation when no exact
	    // datum path exists, so a result is still produced.
	    options.SetBallparkAllowed( true );

	    if ( (source == string.Empty) ||
	         (target == string.Empty) ||
	         (source == target) )
	    {
		return bounds;
	    }

	    try
	    {
		var sourceProjection = new OSGeo.OSR.SpatialReference( source );
		// Traditional GIS order keeps x as easting or longitude and y as northing or latitude,
		// matching how the corners are passed below.
		sourceProjection.SetAxisMappingStrategy( OSGeo.OSR.AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER );
		var targetProjection = new OSGeo.OSR.SpatialReference( target );
		targetProjection.SetAxisMappingStrategy( OSGeo.OSR.AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER );
		var transformation = new OSGeo.OSR.CoordinateTransformation( sourceProjection, targetProjection, options );
		// All eight corners of the box are projected because a reprojected box can bulge or
		// rotate. The min and max of the projected corners then bound it. Edges are not densified,
		// so curved edges can still reach past this box.
		var x = new double[ 8 ];
		var y = new double[ 8 ];
		var z = new double[ 8 ];
		var xyz = new double[ 3 ];
		transformation.TransformPoint( xyz, bounds.GetMinX(), bounds.GetMinY(), bounds.GetMinZ() );
		x[ 0 ] = xyz[ 0 ];
		y[ 0 ] = xyz[ 1 ];
		z[ 0 ] = xyz[ 2 ];
		transformation.TransformPoint( xyz, bounds.GetMinX(), bounds.GetMaxY(), bounds.GetMinZ() );
		x[ 1 ] = xyz[ 0 ];
		y[ 1 ] = xyz[ 1 ];
		z[ 1 ] = xyz[ 2 ];
		transformation.TransformPoint( xyz, bounds.GetMaxX(), bounds.GetMinY(), bounds.GetMinZ() );
		x[ 2 ] = xyz[ 0 ];
		y[ 2 ] = xyz[ 1 ];
		z[ 2 ] = xyz[ 2 ];
		transformation.TransformPoint( xyz, bounds.GetMaxX(), bounds.GetMaxY(), bounds.GetMinZ() );
		x[ 3 ] = xyz[ 0 ];
		y[ 3 ] = xyz[ 1 ];
		z[ 3 ] = xyz[ 2 ];
		transformation.TransformPoint( xyz, bounds.GetMinX(), bounds.GetMinY(), bounds.GetMaxZ() );
		x[ 4 ] = xyz[ 0 ];
		y[ 4 ] = xyz[ 1 ];
		z[ 4 ] = xyz[ 2 ];
		transformation.TransformPoint( xyz, bounds.GetMinX(), bounds.GetMaxY(), bounds.GetMaxZ() );
		x[ 5 ] = xyz[ 0 ];
		y[ 5 ] = xyz[ 1 ];
		z[ 5 ] = xyz[ 2 ];
		transformation.TransformPoint( xyz, bounds.GetMaxX(), bounds.GetMinY(), bounds.GetMaxZ() );
		x[ 6 ] = xyz[ 0 ];
		y[ 6 ] = xyz[ 1 ];
		z[ 6 ] = xyz[ 2 ];
		transformation.TransformPoint( xyz, bounds.GetMaxX(), bounds.GetMaxY(), bounds.GetMaxZ() );
		x[ 7 ] = xyz[ 0 ];
		y[ 7 ] = xyz[ 1 ];
		z[ 7 ] = xyz[ 2 ];
		return new Envelope(
		    x.Min(),
		    y.Min(),
		    z.Min(),
		    x.Max(),
		    y.Max(),
		    z.Max() );
	    }
	    catch ( System.Exception )
	    {
		return null;
	    }
	}
    }

    #endregion Public Static Methods
}
