/*
 * Specializes the line drawing tool for surfaces. The preview uses the TIN line colour and
 * thickness from DrawingStyle. The tool reports the SurfaceDrawing input mode and the Surface
 * project item type. Validate turns the drawn points into a ring, then a shape, then a marker.
 * When every step succeeds, the marker is added to the item collection obtained from the service
 * locator.
 */
using System.Collections.Generic;

internal sealed class SurfaceDrawingTool : LineDrawingTool
{
    private readonly IConverterFactory _converterFactory;

    private readonly DrawingStyle _drawingStyle;

    private readonly IItemCollection3 _items;

    public SurfaceDrawingTool(ICurrentValueSource currentValueSource, IServiceLocator serviceLocator, IUnitSettings2 unitSettings, ISnapCalculator snapCalculator, IConverterFactory converterFactory, DrawingStyle drawingStyle, IObjectSource objectSource, IPathPlanner pathPlanner, ILineDrawingState drawingState, IObservableList observableList, IStyleWriter styleWriter, IDirtyState snappingState, IPagedSource pagedSource, IToastPresenter toastPresenter)
        : base(currentValueSource, serviceLocator, unitSettings, snapCalculator, drawingStyle, objectSource, pathPlanner, drawingState, observableList, styleWriter, snappingState, pagedSource, toastPresenter, true)
    {
        this._converterFactory = converterFactory;
        // The style is kept here as well as passed to the base, so the preview overrides can read
        // its TIN values.
        this._drawingStyle = drawingStyle;
        this._items = serviceLocator.GetMapper();
    }

    protected override DorveTo.Core.Common.Domain.Input.InputMode ReadInputMode()
    {
        return DorveTo.Core.Common.Domain.Input.InputMode.SurfaceDrawing;
    }

    protected override DorveTo.Core.Common.Domain.Project.ProjectItemType? ReadProjectItemType()
    {
        return new System.Nullable<DorveTo.Core.Common.Domain.Project.ProjectItemType>(DorveTo.Core.Common.Domain.Project.ProjectItemType.Surface);
    }

    protected override DorveTo.Core.Common.Toolkit.Color.Color GetPreviewColor()
    {
        return this._drawingStyle.TinLineColor;
    }

    protected override DorveTo.Core.Common.Domain.Drawing.LineThickness GetPreviewThickness()
    {
        return this._drawingStyle.TinLineThickness;
    }

    /// <summary>
    /// Validate returns true only when the ring, the shape and the marker are all non-null. If any
    /// step gives null, nothing is added and the result is false.
    /// </summary>
    protected override bool Validate(IReadOnlyList<Vector32> a)
    {
        bool flag = false;
        ItemSequence sequence = GeometryExtensions5.BuildRing(a);
        if (sequence != null)
        {
            Surface2 surface = ContourBuilder.BuildShape(sequence);
            if (surface != null)
            {
                IMarkerStyle marker = this._converterFactory.CreateFromFpv(surface);
                if (marker != null)
                {
                    // The single marker is wrapped in a one-element array because AddRange takes a
                    // collection.
                    this._items.AddRange(new IPropertyProvider[]
                    {
                        marker
                    });
                    flag = true;
                }
            }
        }
        return flag;
    }
}
