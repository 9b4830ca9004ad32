/*
 * Decides whether data about to be imported fits inside the target's coordinate extent. Each check
 * builds bounds for its input and asks the target whether it contains them. The input can be
 * vertices, points, a grid or raster file opened through the factory, a point list widened by an
 * elevation range, or a surface's points. The two file-based checks first resolve a coordinate
 * system: the document's if it has one, otherwise one read from the file. When such a check
 * passes, that system is pushed to the target, so these checks can change target state as well as
 * answer.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal sealed class ImportValidator : IImportValidator
{
    private readonly ICoordinateSystemTarget _target;
    private readonly IDocumentModel _document;
    private readonly ICoordinateSystemService _coordinateSystemService;
    private readonly ICoordinateSystemFactory2 _coordinateSystemFactory;

    public ImportValidator( ICoordinateSystemTarget target, IDocumentModel document, ICoordinateSystemService coordinateSystemService, ICoordinateSystemFactory2 coordinateSystemFactory )
    {
        _target = target;
        _document = document;
        _coordinateSystemService = coordinateSystemService;
        _coordinateSystemFactory = coordinateSystemFactory;
    }

    bool IImportValidator.CanImportLayers( IReadOnlyList<Vector32> vertices )
    {
        // A null list is rejected, but an empty one is accepted without any extent test, since it
        // has no bounds to check.
        if( vertices == null )
        {
            return false;
        }

        if( vertices.Count == 0 )
        {
            return true;
        }

        Envelope bounds = GeometryExtensions.BoundsOf( vertices );
        return _target.ContainsExtent( bounds, out _ );
    }

    bool IImportValidator.CanImportPoints( IReadOnlyList<Point2D> points )
    {
        if( points == null )
        {
            return false;
        }

        Rectangle2 bounds = GeometryExtensions.BoundsOf( points );
        // Unlike the vertex overload, an empty point list is not accepted outright here; a null
        // result from BoundsOf is rejected.
        if( bounds == null )
        {
            return false;
        }

        return _target.ContainsExtent( bounds, out _ );
    }

    bool IImportValidator.TryParseScale( string path, double offsetZ, out Envelope bounds )
    {
        CompoundCoordinateSystem coordinateSystem = ResolveCoordinateSystem( path );
        // The Z offset is narrowed to float for the factory, and the grid is disposed when the
        // check returns, whatever the result.
        using( IElevationGrid grid = _coordinateSystemFactory.CreateCoordinateSystem( path, coordinateSystem, (float)offsetZ ) )
        {
            bounds = grid.GetBounds();
            if( bounds == null )
            {
                return false;
            }

            if( !_target.ContainsExtent( bounds, out _ ) )
            {
                return false;
            }

            // This runs only after the extent test passes. It is skipped when nothing was
            // resolved. When the document already has a system, ResolveCoordinateSystem returned
            // that same object, so the target is set only for a system read from the file.
            if( coordinateSystem != _document.GetCoordinateSystem() && coordinateSystem != null )
            {
                _target.SetCoordinateSystem( coordinateSystem );
            }

            return true;
        }
    }

    bool IImportValidator.IsSupportedFormat( string path )
    {
        CompoundCoordinateSystem coordinateSystem = ResolveCoordinateSystem( path );
        // Only the horizontal part is passed to the factory; it receives null when no system could
        // be resolved.
        using( IRasterSource source = _coordinateSystemFactory.CreateCompoundCoordinateSystem( path, coordinateSystem?.HorizontalCs ) )
        {
            Rectangle2 bounds = source.GetValue( string.Empty );
            if( bounds == null )
            {
                return false;
            }

            if( !_target.ContainsExtent( bounds, out _ ) )
            {
                return false;
            }

            if( coordinateSystem != _document.GetCoordinateSystem() && coordinateSystem != null )
            {
                _target.SetCoordinateSystem( coordinateSystem );
            }

            return true;
        }
    }

    bool IImportValidator.CanImport( ReadOnlyPointList points )
    {
        Rectangle2 bounds = GeometryExtensions5.ToShape( points );
        return _target.ContainsExtent( bounds, out _ );
    }

    bool IImportValidator.CanImport( ReadOnlyPointList points, double offset )
    {
        // The elevation range grows on one side only. With min 0, max 100: offset 5 gives 0..105,
        // offset -5 gives -5..100, and offset 0 takes the else branch and leaves 0..100 unchanged.
        double min = _document.GetMinY();
        double max = _document.ElevationCeiling();
        if( offset > 0d )
        {
            max += offset;
        }
        else
        {
            min += offset;
        }

        Envelope bounds = GeometryExtensions.WithZRange( GeometryExtensions5.ToShape( points ), min, max );
        return _target.ContainsExtent( bounds, out _ );
    }

    bool IImportValidator.CanImportProfile( Surface2 surface )
    {
        return _target.ContainsExtent( GeometryExtensions.BoundsOf( surface.GetPoints() ), out _ );
    }

    /// <summary>
    /// The document's coordinate system takes priority. Only when it is null is the file's
    /// horizontal system read and combined with an ellipsoidal height. A file without a horizontal
    /// system yields null.
    /// </summary>
    private CompoundCoordinateSystem ResolveCoordinateSystem( string path )
    {
        if( _document.GetCoordinateSystem() == null )
        {
            using( IPropertyBag properties = _coordinateSystemFactory.CreateHorizontalSystem( path, null ) )
            {
                HorizontalCoordinateSystem horizontal = _coordinateSystemService.GetHorizontalSystem( properties );
                return horizontal == null ? null : CoordinateSystemFacade.WithEllipsoidalHeight( horizontal );
            }
        }

        return _document.GetCoordinateSystem();
    }
}
