/*
 * Turns surfaces into measurement sources through the paged source. Resolve wraps a surface in a
 * replace-type terrain modifier. Merge wraps two sources and a point list in a difference-grid
 * filter. Both pass their wrapper to the paged source inside an item entry built on the document
 * model's current X and Y axes.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Surface;

internal sealed class TerrainSurfaceFactory : IItemResolver2
{
    private readonly IDocumentModel _documentModel;
    private readonly IPagedSource _pagedSource;

    public TerrainSurfaceFactory(IDocumentModel documentModel, IPagedSource pagedSource)
    {
        _documentModel = documentModel;
        _pagedSource = pagedSource;
    }

    IMeasurementSource IItemResolver2.Resolve(Surface2 surface)
    {
        var modifier = new Point2D3(surface, TinTerrainModifierType.Replace);

        // The lambda captures the one modifier, so every list it builds holds that same instance.
        var entry = new ItemEntry(
            -1,
            0.1,
            0d,
            _documentModel.GetAxisX(),
            _documentModel.GetAxisY(),
            () => new List<IEventSubscriber> { modifier });

        return _pagedSource.GetItem(entry);
    }

    IMeasurementSource IItemResolver2.Merge(IMeasurementSource first, IMeasurementSource second, ReadOnlyPointList points)
    {
        var filter = new DifferenceGridFilter(first, second, points);

        // Built with the same arguments as in Resolve; only the subscriber differs.
        var entry = new ItemEntry(
            -1,
            0.1,
            0d,
            _documentModel.GetAxisX(),
            _documentModel.GetAxisY(),
            () => new List<IEventSubscriber> { filter });

        return _pagedSource.GetItem(entry);
    }
}
