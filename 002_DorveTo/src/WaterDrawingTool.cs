using System;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// Tool that tracks the cursor height, snaps it to the map length step and shows it as a label,
/// then adds a water item over the whole project extent when surface filtering changes.
/// </summary>
internal sealed class WaterDrawingTool : SurveyMapViewModelBase
{
    private readonly IListSelection _listSelection;
    private readonly IUnitSettings2 _unitSettings;
    private readonly ITolerancePolicy _tolerancePolicy;
    private readonly IProjectItemNamer _itemNamer;
    private readonly IItemFactory _itemFactory;
    private readonly IItemCollection3 _itemCollection;
    private readonly IEventStreamProvider _eventStreamProvider;
    private readonly IClipboardService _clipboardService;
    private readonly ISelectionState _selectionState;
    private readonly IDocumentModel _documentModel;
    private double? _filterThreshold;

    public WaterDrawingTool(
        IListSelection listSelection,
        IUnitSettings2 unitSettings,
        ITolerancePolicy tolerancePolicy,
        IProjectItemNamer itemNamer,
        IItemFactory itemFactory,
        IEventStreamProvider eventStreamProvider,
        IServiceLocator serviceLocator) : base(serviceLocator)
    {
        _listSelection = listSelection;
        _unitSettings = unitSettings;
        _tolerancePolicy = tolerancePolicy;
        _itemNamer = itemNamer;
        _itemFactory = itemFactory;
        _itemCollection = serviceLocator.GetMapper();
        _documentModel = serviceLocator.GetNotifier();
        _eventStreamProvider = eventStreamProvider;
        _clipboardService = serviceLocator.GetScheduler();
        _selectionState = serviceLocator.GetReader();

        // Each item id change carries the cursor world position; a null position clears the
        // threshold and the label.
        GetItemIdChanges().Subscribe(UpdateLabel);

        // Draws the water item at the cursor on each pick from the map, as the level tool captures
        // its level.
        IObservableSubscription filteringSubscription = new ObservableSubscription<ObservableBoolean>(serviceLocator.GetConverter().FailedStream(), enabled => DrawSurfaceFilter());

        subscriptions.Add(filteringSubscription);
    }

    protected override bool IsGroupingEnabled() => false;

    protected override bool ShouldClearSelection() => false;

    protected override bool CanPublishSelection() => false;

    protected override bool GetInitialSelection() => false;

    protected override bool CanUpdateSelectionGroup() => false;

    protected override bool IsSnappingEnabled() => false;

    protected override bool GetDefaultInputState() => true;

    protected override bool GetCurrentInputState() => false;

    protected override bool CanCopyLabels() => false;

    protected override void OnListeningStarted()
    {
        // no op
    }

    protected override void ResetDrawingState()
    {
        _clipboardService.Clear();
    }

    protected override ToolKind GetPageKey() => ToolKind.Water;

    protected override void OnExitDrawingMode()
    {
        // no op
    }

    protected override InputMode ReadInputMode() => InputMode.WaterDrawing;

    protected override ProjectItemType? ReadProjectItemType() => default;

    /// <summary>
    /// Snaps the cursor height to the nearest multiple of the step and writes it with the unit
    /// abbreviation to the label.
    /// </summary>
    private void UpdateLabel(Vector32? positionWorld)
    {
        if (!positionWorld.HasValue)
        {
            _filterThreshold = null;
            _clipboardService.Clear();

            return;
        }

        var heightWorld = _unitSettings.LengthToDisplay(positionWorld.Value.Z);
        var stepSize = _tolerancePolicy.GetTolerance();

        // Make sure _filterThreshold is always an increment of stepSize
        var cursorStepSize = (int)((heightWorld + (stepSize * 0.5)) / stepSize);

        _filterThreshold = stepSize * cursorStepSize;

        // With no unit set the label has no unit suffix.
        var unitAbbreviation = _unitSettings.GetUnitSet()?.LengthUnit.Abbreviation() ?? string.Empty;

        var filterThreshold = _filterThreshold ?? throw new ArgumentNullException();

        // The n1 format always shows one decimal place with group separators.
        var newLabelText = string.Format($"{filterThreshold:n1}" + " " + unitAbbreviation);

        _clipboardService.SetText(newLabelText, false);
    }

    /// <summary>
    /// Adds or updates a water item at the snapped height only while the cursor is on the map and a
    /// threshold exists.
    /// </summary>
    private void DrawSurfaceFilter()
    {
        var position = _selectionState.GetSelectedKfl();

        if (!position.HasValue)
        {
            return;
        }

        if (_filterThreshold != null)
        {
            // The threshold is held in millimetres and is turned back to metres for the item.
            var filterHeight = _unitSettings.LengthToCore(_filterThreshold.Value);

            var heightRange = _documentModel.GetOptions();

            // The four extent corners in order around the rectangle, so the polygon edges do not
            // cross.
            var corners = new[]
            {
                new Point2D(heightRange.GetMinX(), heightRange.GetMinY()),
                new Point2D(heightRange.GetMinX(), heightRange.GetMaxY()),
                new Point2D(heightRange.GetMaxX(), heightRange.GetMaxY()),
                new Point2D(heightRange.GetMaxX(), heightRange.GetMinY())
            };

            var filterPolygon = GeometryExtensions5.BuildPolygon(corners);

            var filter = _itemFactory.CreateDistanceLabel(
                _itemNamer.GetTypeName(ProjectItemType.Water),
                _itemNamer.GetTypeOrder(ProjectItemType.Water),
                _listSelection.GetSelectedCount(),
                _eventStreamProvider.GetIndex(),
                true,
                filterHeight,
                filterPolygon);

            _itemCollection.AddRange(new IPropertyProvider[] { filter });
        }
    }
}
