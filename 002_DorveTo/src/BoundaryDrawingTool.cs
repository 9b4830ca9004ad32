using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A line drawing tool that creates boundary items.
/// </summary>
internal sealed class BoundaryDrawingTool : LineDrawingTool
{
    private readonly IConverterFactory converterFactory;
    private readonly DrawingStyle style;
    private readonly IItemCollection3 mapper;

    public BoundaryDrawingTool(ICurrentValueSource currentValueSource, IServiceLocator serviceLocator, IUnitSettings2 unitSettings, ISnapCalculator snapCalculator, IConverterFactory converterFactory, DrawingStyle style, IObjectSource objectSource, IPathPlanner pathPlanner, ILineDrawingState lineDrawingState, IObservableList observableList, IStyleWriter styleWriter, IDirtyState snappingState, IPagedSource pagedSource, IToastPresenter toastPresenter)
        : base(currentValueSource, serviceLocator, unitSettings, snapCalculator, style, objectSource, pathPlanner, lineDrawingState, observableList, styleWriter, snappingState, pagedSource, toastPresenter, true)
    {
        this.converterFactory = converterFactory;
        this.style = style;
        this.mapper = serviceLocator.GetMapper();
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.BoundaryDrawing;
    }

    protected override ProjectItemType? ReadProjectItemType()
    {
        return ProjectItemType.Boundary;
    }

    protected override Color GetPreviewColor()
    {
        return style.PolylineColor;
    }

    protected override LineThickness GetPreviewThickness()
    {
        return style.PolyLineThickness;
    }

    /// <summary>
    /// Returns false when the points do not form a ring or the converter produces no item; nothing
    /// is added in either case.
    /// </summary>
    protected override bool Validate(IReadOnlyList<Vector32> points)
    {
        bool created = false;
        ItemSequence ring = GeometryExtensions5.BuildRing(points);
        if (ring != null)
        {
            // The converter builds the map item from the ring geometry; a null result is treated
            // as failure, not as an error.
            IStrokeStyleProvider item = converterFactory.CreateFromMde(ring);
            if (item != null)
            {
                // The item is added to the mapper obtained from the service locator at
                // construction.
                mapper.AddRange(new IPropertyProvider[] { item });
                created = true;
            }
        }

        return created;
    }
}
