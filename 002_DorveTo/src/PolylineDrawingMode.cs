/*
 * Sets up the shared line-drawing tool for polylines. It reports the polyline input mode and the
 * survey-line item type, and takes its preview color and thickness from the drawing style.
 * Validate turns the collected points into a valid ring, makes a styled item from it with the
 * converter factory, and adds that item through the mapper from the service locator.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Color;

[UsedImplicitly]
internal sealed class PolylineDrawingMode : LineDrawingTool
{
    private readonly IConverterFactory container;
    /// <summary>
    /// Also passed to the base constructor, and kept here so the preview color and thickness
    /// overrides can read it.
    /// </summary>
    private readonly DrawingStyle settings;
    private readonly IItemCollection3 subNormalImportService;

    public PolylineDrawingMode(ICurrentValueSource currentValue, IServiceLocator serviceLocator, IUnitSettings2 unitSettings,
        ISnapCalculator snapCalculator, IConverterFactory container, DrawingStyle settings, IObjectSource objectSource,
        IPathPlanner pathPlanner, ILineDrawingState drawingState, IObservableList observableList, IStyleWriter styleWriter,
        IDirtyState snappingState, IPagedSource pagedSource, IToastPresenter toastPresenter)
        : base(currentValue, serviceLocator, unitSettings, snapCalculator, settings, objectSource, pathPlanner, drawingState,
            observableList, styleWriter, snappingState, pagedSource, toastPresenter, false)
    {
        this.container = container;
        this.settings = settings;
        // Fetched once at construction; Validate adds each finished item to it.
        subNormalImportService = serviceLocator.GetMapper();
    }

    protected override InputMode ReadInputMode() => InputMode.PolylineDrawing;

    protected override ProjectItemType? ReadProjectItemType() => ProjectItemType.SurveyLine;

    protected override Color GetPreviewColor() => settings.PolylineColor;

    protected override LineThickness GetPreviewThickness() => settings.PolyLineThickness;

    /// <summary>
    /// Returns true only when the ring and the item were both created and the item was added. On
    /// false, nothing was added.
    /// </summary>
    protected override bool Validate(IReadOnlyList<Vector32> points)
    {
        bool handled = false;

        // Null means the points could not form a valid ring, so no item is created.
        ItemList? ring = GeometryExtensions4.MakeValidRing(points);

        if (ring != null)
        {
            IStyledItem? line = container.CreateFromHpu(ring);

            if (line != null)
            {
                // The single item is wrapped in an array because AddRange takes a collection.
                subNormalImportService.AddRange(new IPropertyProvider[] { line });
                handled = true;
            }
        }

        return handled;
    }
}
