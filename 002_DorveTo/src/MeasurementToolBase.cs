/*
 * Drives an interactive measurement on the survey map by keeping a list of points whose last entry
 * is a provisional point. Every change goes through OnUserInteractionChanged, which replaces the
 * list, switches the drawing mode between idle and drawing, and rebuilds the preview drawables
 * under a lock. PublishCurrentSelection adds points on each click, and the GetItemIdChanges stream
 * moves the provisional point. A finished shape is stored as a measurement item either at the
 * second click in two-point mode or when drawing mode is left. Subclasses pick the text style and
 * whether the tool is two-point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
///     Base class from which all measurement tools derive.
/// </summary>
internal abstract class MeasurementToolBase : SurveyMapViewModelBase
{
    private readonly IUnitSettings2 unitSettings;
    private readonly DrawingStyle applicationPreferences;
    private readonly IObjectSource userInteractionProcessor;
    private readonly IListSelection listSelection;
    private readonly IProjectItemNamer projectItemNamer;
    private readonly IItemFactory itemFactory;
    private readonly ILabelBuilder labelBuilder;
    /// <summary>
    /// Receives recorded measurements. It is resolved from the service locator, as are
    /// graphicsLayer and drawingLayer.
    /// </summary>
    private readonly IItemCollection3 itemCollection;
    private readonly IDirtyState snappingState;
    private readonly IEventStreamProvider eventStreamProvider;
    private readonly GraphicsLayer graphicsLayer;
    private readonly DrawingLayer drawingLayer;

    /// <summary>
    /// Holds the drawables from the last refresh so the next refresh can hand each one to
    /// graphicsLayer.Visit before building new ones.
    /// </summary>
    private readonly List<IFlagProvider2> _renderedItems = new List<IFlagProvider2>();

    /// <summary>
    /// Holds the points of the shape in progress; when the list is not empty, its last entry is the
    /// provisional point.
    /// </summary>
    private readonly List<Vector32> userInteractions = new List<Vector32>();

    public MeasurementToolBase(IServiceLocator serviceLocator, IUnitSettings2 unitSettings, DrawingStyle applicationPreferences, IObjectSource userInteractionProcessor, IListSelection listSelection, IProjectItemNamer projectItemNamer, IItemFactory itemFactory, ILabelBuilder labelBuilder, IDirtyState snappingState, IEventStreamProvider eventStreamProvider) : base(serviceLocator) {
        this.unitSettings = unitSettings;
        this.applicationPreferences = applicationPreferences;
        this.userInteractionProcessor = userInteractionProcessor;
        this.listSelection = listSelection;
        this.projectItemNamer = projectItemNamer;
        this.itemFactory = itemFactory;
        this.labelBuilder = labelBuilder;
        itemCollection = serviceLocator.GetMapper();
        this.snappingState = snappingState;
        this.eventStreamProvider = eventStreamProvider;
        graphicsLayer = serviceLocator.GetBuilder();
        drawingLayer = serviceLocator.GetRepository();

        // Each value replaces only the provisional point. It is ignored while no measurement has
        // been started, so it cannot begin one on its own.
        subscriptions.Add(new ObservableSubscription<Vector32?>(GetItemIdChanges(), observableValue =>
        {
            if (observableValue.HasValue)
            {
                if (userInteractions.Count <= 0) {
                    return;
                }

                var interactions = userInteractions.ToList();
                interactions[interactions.Count - 1] = observableValue.Value;
                OnUserInteractionChanged(interactions);
            }
        }));
    }

    /// <summary>
    /// The base selection and grouping behaviour is switched off for this tool; snapping follows
    /// the shared snapping state.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    protected override bool IsGroupingEnabled() => false;

    [System.Runtime.CompilerServices.SpecialName]
    protected override bool ShouldClearSelection() => false;

    [System.Runtime.CompilerServices.SpecialName]
    protected override bool CanPublishSelection() => false;

    [System.Runtime.CompilerServices.SpecialName]
    protected override bool GetInitialSelection() => false;

    [System.Runtime.CompilerServices.SpecialName]
    protected override bool CanUpdateSelectionGroup() => false;

    [System.Runtime.CompilerServices.SpecialName]
    protected override bool IsSnappingEnabled() => snappingState.IsSnappingEnabled();

    [System.Runtime.CompilerServices.SpecialName]
    protected override bool GetDefaultInputState() => true;

    [System.Runtime.CompilerServices.SpecialName]
    protected override bool GetCurrentInputState() => false;

    [System.Runtime.CompilerServices.SpecialName]
    protected override bool CanCopyLabels() => true;

    protected override void OnListeningStarted() { }

    /// <summary>
    /// Resetting drops every point, which also sets the drawing mode back to idle.
    /// </summary>
    protected override void ResetDrawingState() => OnUserInteractionChanged(new List<Vector32>());

    protected override ToolKind GetPageKey() => ToolKind.Measurement;

    protected override void OnExitDrawingMode()
    {
        // More than two entries means at least two fixed points plus the provisional one. For [A,
        // B, C], C is dropped and A, B are recorded. With fewer entries nothing is stored, but the
        // list is still cleared.
        if (userInteractions.Count > 2)
        {
            var interactions = userInteractions.ToList();
            interactions.RemoveAt(interactions.Count - 1);

            var points = GeometryExtensions4.MakeValidRing(interactions);

            RecordMeasurement(points);
        }

        OnUserInteractionChanged(new List<Vector32>());
    }

    protected override ProjectItemType? ReadProjectItemType()
    {
        return ProjectItemType.Measurement;
    }

    protected override Task LoadCoreAsync()
    {
        // A shape with at least two fixed points keeps them without the provisional point, so [A,
        // B, C] becomes [A, B]; anything shorter is cleared.
        if (userInteractions.Count > 2)
        {
            var interactions = userInteractions.ToList();
            interactions.RemoveAt(interactions.Count - 1);
            OnUserInteractionChanged(interactions);
        }
        else
        {
            OnUserInteractionChanged(new List<Vector32>());
        }

        return Task.CompletedTask;
    }

    protected override void PublishCurrentSelection()
    {
        base.PublishCurrentSelection();

        // Nothing happens without a current location; otherwise its first point is taken as the
        // clicked position.
        if (GetCurrentLocation() == null) {
            return;
        }

        var position = GetCurrentLocation().GetFirst();

        if (userInteractions.Count == 0)
        {
            // The first click stores the position twice: once as a fixed point and once as a
            // provisional copy.
            var interactions = new List<Vector32> { position, position };

            OnUserInteractionChanged(interactions);
            itemCollection.AddRange(Array.Empty<IPropertyProvider>());

        }
        else if (GeometryHelper.Quantize(userInteractions[userInteractions.Count - 2]) != GeometryHelper.Quantize(position))
        {
            // This branch runs only when the click differs from the last fixed point after
            // GeometryHelper.Quantize, so repeated clicks on the same spot add nothing. In
            // two-point mode the first point and this click form the measurement, and the list is
            // cleared only if it was recorded.
            if (IsTwoPointMode()) {
                var points = GeometryExtensions4.MakeValidRing(new List<Vector32> { userInteractions[0], position });

                if (RecordMeasurement(points))
                {
                    OnUserInteractionChanged(new List<Vector32>());
                }
            } else {
                // The click fixes the provisional point and a copy becomes the new provisional
                // one, so [A, A] clicked at B becomes [A, B, B].
                var interactions = userInteractions.ToList();
                interactions[interactions.Count - 1] = position;
                interactions.Add(position);

                OnUserInteractionChanged(interactions);
            }
        }
    }

    protected override Task DisposeCoreAsync()
    {
        // Toggles the geometry-snapping switch on disposal.
        snappingState.SetSnappingEnabled(!snappingState.IsSnappingEnabled());

        RefreshLocation();

        return base.DisposeCoreAsync();
    }

    /// <summary>
    /// The same style is used when recording a measurement and when building the preview drawables.
    /// </summary>
    protected abstract MeasurementKind ResolveTextStyle();

    /// <summary>
    /// When true, PublishCurrentSelection records a measurement at the second distinct click
    /// instead of collecting more points.
    /// </summary>
    protected abstract bool IsTwoPointMode();

    /// <summary>
    /// Returns true only when MakeValidRing gave points and the factory created an item, which is
    /// then added to itemCollection. Colours, text size and slope style come from
    /// applicationPreferences.
    /// </summary>
    private bool RecordMeasurement(ItemList points)
    {
        var isRecorded = false;

        if (points != null)
        {
            var measurement = itemFactory.CreateSlopeLabel(
                                    projectItemNamer.GetTypeName(ProjectItemType.Measurement),
                                    projectItemNamer.GetTypeOrder(ProjectItemType.Measurement),
                                    listSelection.GetSelectedCount(), eventStreamProvider.GetIndex(),
                                    true,
                                    points,
                                    applicationPreferences.MeasurementTextColor,
                                    applicationPreferences.MeasurementTextSize,
                                    applicationPreferences.MeasurementLineColor,
                                    applicationPreferences.MeasurementSlopeStyle, ResolveTextStyle());

            if (measurement != null)
            {
                itemCollection.AddRange(new IPropertyProvider[] { measurement });
                isRecorded = true;
            }
        }

        return isRecorded;
    }

    private void OnUserInteractionChanged(List<Vector32> interactions)
    {
        // Replaces the contents, not the list object. Every caller passes a copy or a new list,
        // because passing userInteractions itself would empty it at Clear before AddRange runs.
        userInteractions.Clear();
        userInteractions.AddRange(interactions);

        if (interactions.Count == 0)
        {
            SetDrawingMode(BreaklineStatus.Idle);
        }
        else
        {
            SetDrawingMode(BreaklineStatus.Drawing);
        }

        RefreshInteractions();
    }

    private void RefreshInteractions()
    {
        // Locks on the payload of userInteractionProcessor while the old drawables are swapped for
        // new ones.
        lock (userInteractionProcessor.GetPayload())
        {
            foreach (var renderedItem in _renderedItems)
            {
                graphicsLayer.Visit(renderedItem);
            }

            _renderedItems.Clear();

            // When MakeValidRing returns null, no drawables are built and the preview stays empty.
            var points = GeometryExtensions4.MakeValidRing(userInteractions);
            if (points != null)
            {
                var measurement = labelBuilder.BuildSlopeDrawables(
                    points,
                    applicationPreferences.MeasurementLineColor,
                    applicationPreferences.MeasurementTextColor,
                    applicationPreferences.MeasurementTextSize, ResolveTextStyle(), applicationPreferences.MeasurementSlopeStyle,
                    unitSettings.GetUnitSetOrDefault(),
                    unitSettings.GetUnitSet());

                // Only ChildItem drawables are locked on drawingLayer; every drawable is kept for
                // the next refresh.
                foreach (var childItem in measurement.OfType<ChildItem>())
                {
                    drawingLayer.SetLocked(childItem, true);
                }


                _renderedItems.AddRange(measurement);
            }
        }
    }
}
