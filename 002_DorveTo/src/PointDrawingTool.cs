using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;

/// <summary>
/// Map tool that places a survey point each time the current selection is published, and can keep
/// styles taken from snapped custom-coloured items.
/// </summary>
internal sealed class PointDrawingTool : SurveyMapViewModelBase
{
    private readonly IConverterFactory _converterFactory;
    private readonly IItemCollection3 _items;
    private readonly IDirtyState _snappingState;
    private readonly IStyleWriter _styleWriter;
    private readonly IObservableList _observableList;
    private readonly IMeasurementSource _measurementSource;
    private readonly IList<Tuple<Vector32, IPropertyProvider>> _pendingPoints = new List<Tuple<Vector32, IPropertyProvider>>();

    public PointDrawingTool(IServiceLocator serviceLocator, IConverterFactory converterFactory, IObservableList observableList, IStyleWriter styleWriter, IItemCollection3 items, IDirtyState snappingState, IPagedSource pagedSource)
        : base(serviceLocator)
    {
        _converterFactory = converterFactory;
        _items = items;
        _snappingState = snappingState;
        _observableList = observableList;
        // The measurement source is taken once here and disposed in ResetDrawingState, so a reset
        // leaves this tool with a disposed source.
        _measurementSource = pagedSource.GetItemAt(default(int?), 100);
        _styleWriter = styleWriter;
    }
    protected override bool CanPublishSelection()
    {
        return false;
    }
    protected override bool CanUpdateSelectionGroup()
    {
        return false;
    }
    protected override bool ShouldClearSelection()
    {
        return false;
    }
    protected override bool IsGroupingEnabled()
    {
        return false;
    }
    protected override bool GetInitialSelection()
    {
        return false;
    }
    protected override bool CanCopyLabels()
    {
        return true;
    }
    protected override bool GetCurrentInputState()
    {
        return false;
    }
    protected override bool IsSnappingEnabled()
    {
        return _snappingState.IsSnappingEnabled();
    }
    protected override bool GetDefaultInputState()
    {
        return true;
    }
    protected override ToolKind GetPageKey()
    {
        return ToolKind.Point;
    }
    protected override InputMode ReadInputMode()
    {
        return InputMode.PointDrawing;
    }
    protected override ProjectItemType? ReadProjectItemType()
    {
        return ProjectItemType.SurveyPoint;
    }
    protected override void OnListeningStarted()
    {
    }
    protected override void ResetDrawingState()
    {
        this._measurementSource.Dispose();
    }
    protected override void OnExitDrawingMode()
    {
    }
    protected override void PublishCurrentSelection()
    {
        base.PublishCurrentSelection();
        if (this.GetPreviousLocation() != null)
        {
            // A snapped location keeps its exact position; otherwise the point is looked up from
            // the measurement source at the raw X and Y.
            Vector32 point = this.GetPreviousLocation().GetSecond() != null ? this.GetPreviousLocation().GetFirst() : _measurementSource.GetCoordinateWithValue(this.GetPreviousLocation().GetFirst().X, this.GetPreviousLocation().GetFirst().Y);
            // This must run before InsertPoint, because InsertPoint applies and then clears the
            // pending entries.
            RegisterPendingPoint(point);
            InsertPoint(point);
        }
    }
    protected override Task DisposeCoreAsync()
    {
        // Disposing flips the geometry-snapping switch rather than setting it.
        this._snappingState.SetSnappingEnabled(!this._snappingState.IsSnappingEnabled());
        RefreshLocation();
        return base.DisposeCoreAsync();
    }
    private void RegisterPendingPoint(Vector32 point)
    {
        // Only a snap to a Custom colour scheme at the same position is recorded, so its style can
        // be copied onto the new point.
        if (this.GetPreviousLocation() != null
            && this.GetPreviousLocation().GetSecond() != null
            && this.GetPreviousLocation().GetFirst() == point
            && this.GetPreviousLocation().GetSecond().GetOptions() == ColorScheme.Custom)
        {
            _pendingPoints.Add(new Tuple<Vector32, IPropertyProvider>(point, this.GetPreviousLocation().GetSecond().GetWriter()));
        }
    }
    private void InsertPoint(Vector32 point)
    {
        // Notifications stay suspended while the point and its copied styles are added, so
        // observers see one combined change.
        using (_observableList.DeferChanges())
        {
            PointElement element = _converterFactory.CreatePoint(point);
            if (element == null)
            {
                // When no point element can be created, the early return skips the Clear below, so
                // pending entries stay for the next insert.
                return;
            }
            _items.AddRange(new IPropertyProvider[] { element });
            foreach (Tuple<Vector32, IPropertyProvider> item in _pendingPoints)
            {
                ItemInsertionVisitor visitor = new ItemInsertionVisitor(_styleWriter, item.Item1);
                item.Item2.Accept(visitor);
            }
        }
        _pendingPoints.Clear();
    }
}
