/*
 * Visitor that turns whichever element it is applied to into a factory for an IEventSubscriber.
 * The factory is kept in one field, which GetResultFactory returns. Each Apply call replaces the
 * previous factory, and before any call the result is null.
 */
using System;

using DorveTo.Core.Common.Domain.CoordinateSystem;

internal sealed class GeometryVisitor : RenderBase
{
    private readonly ICoordinateSystemFactory2 _coordinateSystemFactory;
    private readonly CompoundCoordinateSystem _coordinateSystem;
    private Func<IEventSubscriber> _resultFactory;

    public GeometryVisitor(ICoordinateSystemFactory2 coordinateSystemFactory, CompoundCoordinateSystem coordinateSystem)
    {
        _coordinateSystemFactory = coordinateSystemFactory;
        _coordinateSystem = coordinateSystem;
    }

    public Func<IEventSubscriber> GetResultFactory()
    {
        return _resultFactory;
    }

    private void SetResultFactory(Func<IEventSubscriber> factory)
    {
        _resultFactory = factory;
    }

    public override void ApplyStyle(ITerrainSource terrain)
    {
        var point = new Point2D3(terrain.GetTerrainSource(), terrain.GetModifierType());

        // The point is built once, so every factory call returns the same instance.
        SetResultFactory(() =>
        {
            return point;
        });
    }

    public override void ApplyLayout(IDocumentModel2 model)
    {
        var modifier = new SurfaceOffsetModifier(model.GetGeometry(), (float)model.GetTolerance());

        SetResultFactory(() => 
        {
            return modifier;
        });
    }

    public override void ApplyInput(IScalableItem input)
    {
        // The spatial index is built eagerly and shared by all factory calls. It stays null when
        // the input has no clip polygon.
        var index = input.GetClipPolygon() == null ? null : new SpatialBucketIndex(input.GetClipPolygon());

        SetResultFactory(() =>
        {
            // Unlike the other overrides, here a new coordinate system and interpolator are
            // created on each factory call. They read the input's text and Z offset at that time.
            var coordinateSystem = _coordinateSystemFactory.CreateCoordinateSystem(input.GetValidatedFileText(), _coordinateSystem, (float)input.GetOffsetZ());

            return new ElevationGridInterpolator(coordinateSystem, index);
        });
    }
}
