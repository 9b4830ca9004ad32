/*
 * Builds the interaction workflow for a requested input mode and hands each workflow's constructor
 * the services it needs. The interface's Create method switches on the mode and calls one private
 * builder per case. Builders that work on existing items first inspect the current selection in
 * the item collection, and they return null when it does not fit, so Create can return null as
 * well as a workflow. One input mode guard is created lazily through the injected delegate and
 * reused for every later workflow that takes it. A mode with no case throws
 * ArgumentOutOfRangeException.
 */
using System.Linq;

/// <summary>
/// A fresh workflow object is built on every call, while all the services passed into it are the
/// same instances this factory received.
/// </summary>
internal sealed class InputHandlerFactory : IInputHandlerFactory
{
   /// <summary>
   /// Every field below is assigned once in the constructor and only passed on to workflow
   /// constructors. Of the stored services, the factory itself calls methods only on
   /// _itemCollection, to read the selection, and on _inputModeGuardFactory.
   /// </summary>
   private readonly IListSelection _listSelection;
   private readonly IDirtyState _snappingState;
   private readonly IPagedSource _pagedSource;
   private readonly IEventStreamProvider _eventStreamProvider;
   private readonly IFileDownloader _fileDownloader;
   private readonly ISelectionFilterSource _selectionFilterSource;
   private readonly ITolerancePolicy _tolerancePolicy;
   private readonly IObjectSource _objectSource;
   private readonly ITimedEventSource _timedEventSource;
   private readonly IFlightController _flightController;
   private readonly IDrawingFactory _drawingFactory;
   private readonly EdgeColorizer _edgeColorizer;
   private readonly GraphicsLayer _graphicsLayer;
   private readonly DrawingLayer _drawingLayer;
   private readonly ISelectionState _selectionState;
   private readonly IValueResolver _valueResolver;
   private readonly ILineDrawingState _lineDrawingState;

   private readonly ICurrentValueSource _currentValueSource;
   private readonly IServiceLocator _serviceLocator;
   /// <summary>
   /// The elevation grid reaches only the circle drawing tool.
   /// </summary>
   private readonly ElevationGrid2 _elevationGrid;
   private readonly IGeometryTransformer _geometryTransformer;
   private readonly IUnitSettings2 _unitSettings;
   private readonly IItemResolver2 _itemResolver;
   private readonly ISnapCalculator _snapCalculator;
   private readonly IConverterFactory _converterFactory;
   private readonly DrawingStyle _drawingStyle;
   /// <summary>
   /// The file dialog, progress dialog and downloader services reach only the cut/fill extraction
   /// task, which is also the only builder given _itemResolver.
   /// </summary>
   private readonly IFileDialogService _fileDialogService;
   private readonly IProjectItemNamer _projectItemNamer;
   private readonly Notifier _notifier;
   private readonly IOffsetSettings _offsetSettings;
   private readonly IObservableList _observableList;
   private readonly IItemProvider _itemProvider;
   private readonly IIndexSource _indexSource;
   private readonly IEditModeStore _editModeStore;
   private readonly IProgressDialogService _progressDialogService;
   private readonly IItemFactory _itemFactory;
   private readonly IStyleWriter _styleWriter;
   private readonly IIdConverter _idConverter;
   private readonly ILabelBuilder _labelBuilder;
   private readonly IEntityVisitor _entityVisitor;
   private readonly IChangeApplier _changeApplier;
   private readonly IItemCollection3 _itemCollection;
   private readonly IItemVisibility _itemVisibility;
   private readonly IDataProvider _dataProvider;
   private readonly IToggleState _toggleState;
   private readonly IToastPresenter _toastPresenter;

   private readonly IStatisticsProvider _statisticsProvider;
   private readonly IPathPlanner _pathPlanner;
   /// <summary>
   /// This delegate defers building the guard until a workflow that needs one is actually created.
   /// </summary>
   private readonly System.Func<IInputModeGuard> _inputModeGuardFactory;
   /// <summary>
   /// Cached result of _inputModeGuardFactory; it stays null until GetInputModeGuard first runs.
   /// </summary>
   private IInputModeGuard _inputModeGuard;

   /// <summary>
   /// Only stores the references and does no checks, so a null argument surfaces later, when a
   /// builder passes it on or the factory calls it.
   /// </summary>
   public InputHandlerFactory(IListSelection listSelection, ICurrentValueSource currentValueSource, IServiceLocator serviceLocator, ElevationGrid2 elevationGrid, IGeometryTransformer geometryTransformer, IUnitSettings2 unitSettings, IItemResolver2 itemResolver, ISnapCalculator snapCalculator, IConverterFactory converterFactory, DrawingStyle drawingStyle, ISelectionFilterSource selectionFilterSource, ITolerancePolicy tolerancePolicy, IObjectSource objectSource, ITimedEventSource timedEventSource, IFlightController flightController, IDrawingFactory drawingFactory, EdgeColorizer edgeColorizer, GraphicsLayer graphicsLayer, DrawingLayer drawingLayer, ISelectionState selectionState, IValueResolver valueResolver, ILineDrawingState lineDrawingState, IPathPlanner pathPlanner, IFileDialogService fileDialogService, IProjectItemNamer projectItemNamer, Notifier notifier, IOffsetSettings offsetSettings, IObservableList observableList, IItemProvider itemProvider, IIndexSource indexSource, IEditModeStore editModeStore, IProgressDialogService progressDialogService, IItemFactory itemFactory, IStyleWriter styleWriter, IIdConverter idConverter, ILabelBuilder labelBuilder, IEntityVisitor entityVisitor, IChangeApplier changeApplier, IItemCollection3 itemCollection, IItemVisibility itemVisibility, IDataProvider dataProvider, IToggleState toggleState, IStatisticsProvider statisticsProvider, IDirtyState snappingState, IPagedSource pagedSource, IEventStreamProvider eventStreamProvider, IFileDownloader fileDownloader, IToastPresenter toastPresenter, System.Func<IInputModeGuard> inputModeGuardFactory)
   {
      _listSelection = listSelection;
      _snappingState = snappingState;
      _pagedSource = pagedSource;
      _eventStreamProvider = eventStreamProvider;
      _fileDownloader = fileDownloader;
      _selectionFilterSource = selectionFilterSource;
      _tolerancePolicy = tolerancePolicy;
      _objectSource = objectSource;
      _timedEventSource = timedEventSource;
      _flightController = flightController;
      _drawingFactory = drawingFactory;
      _edgeColorizer = edgeColorizer;
      _graphicsLayer = graphicsLayer;
      _drawingLayer = drawingLayer;
      _selectionState = selectionState;
      _valueResolver = valueResolver;
      _lineDrawingState = lineDrawingState;
      _currentValueSource = currentValueSource;
      _serviceLocator = serviceLocator;
      _elevationGrid = elevationGrid;
      _geometryTransformer = geometryTransformer;
      _unitSettings = unitSettings;
      _itemResolver = itemResolver;
      _snapCalculator = snapCalculator;
      _converterFactory = converterFactory;
      _drawingStyle = drawingStyle;
      _fileDialogService = fileDialogService;
      _projectItemNamer = projectItemNamer;
      _notifier = notifier;
      _offsetSettings = offsetSettings;
      _observableList = observableList;
      _itemProvider = itemProvider;
      _indexSource = indexSource;
      _editModeStore = editModeStore;
      _progressDialogService = progressDialogService;
      _itemFactory = itemFactory;
      _styleWriter = styleWriter;
      _idConverter = idConverter;
      _labelBuilder = labelBuilder;
      _entityVisitor = entityVisitor;
      _changeApplier = changeApplier;
      _itemCollection = itemCollection;
      _itemVisibility = itemVisibility;
      _dataProvider = dataProvider;
      _toggleState = toggleState;
      _statisticsProvider = statisticsProvider;
      _toastPresenter = toastPresenter;
      _pathPlanner = pathPlanner;
      _inputModeGuardFactory = inputModeGuardFactory;
   }

   /// <summary>
   /// On the first call the delegate runs and its result is cached, and every later call returns
   /// that same instance, so the tools built from this factory share one guard. If the delegate
   /// returns null, nothing is cached and the delegate runs again on the next call.
   /// </summary>
   private IInputModeGuard GetInputModeGuard()
   {
      if (_inputModeGuard == null)
      {
         _inputModeGuard = _inputModeGuardFactory.Invoke();
      }
      return _inputModeGuard;
   }

   /// <summary>
   /// Each mode maps to exactly one builder, and the mapping is fixed by this switch rather than by
   /// any likeness of names. For example, ItemErase yields a SelectionSyncBehavior and AreaSelect
   /// yields a PointLayer. Callers must be ready for null from the selection-dependent modes.
   /// </summary>
   IAsyncWorkflow IInputHandlerFactory.Create(DorveTo.Core.Common.Domain.Input.InputMode mode)
   {
      switch (mode)
      {
         case DorveTo.Core.Common.Domain.Input.InputMode.Default:
            return CreateItemInputHandler();
         case DorveTo.Core.Common.Domain.Input.InputMode.PointDrawing:
            return CreatePointDrawingTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.PolylineDrawing:
            return CreatePolylineDrawingMode();
         case DorveTo.Core.Common.Domain.Input.InputMode.BoundaryDrawing:
            return CreateBoundaryDrawingTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.SurfaceDrawing:
            return CreateSurfaceDrawingTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.ArcDrawing:
            return CreateArcDrawingTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.SlopeMeasuring:
            return CreateSlopeInputHandler();
         case DorveTo.Core.Common.Domain.Input.InputMode.DistanceMeasuring:
            return CreateDistanceMeasuringMode();
         case DorveTo.Core.Common.Domain.Input.InputMode.HeightMeasuring:
            return CreateHeightMeasuringMode();
         case DorveTo.Core.Common.Domain.Input.InputMode.ItemErase:
            return CreateSelectionSyncBehavior();
         case DorveTo.Core.Common.Domain.Input.InputMode.AreaSelect:
            return CreatePointLayer();
         case DorveTo.Core.Common.Domain.Input.InputMode.ReplaceTerrain:
            return CreateTerrainModifierTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.OnTerrainEditing:
            return CreateSnapTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.XYEditing:
            return CreateXYEditingMode();
         case DorveTo.Core.Common.Domain.Input.InputMode.ZEditing:
            return CreateZEditingMode();
         case DorveTo.Core.Common.Domain.Input.InputMode.LineSplitting:
            return CreateLineSplittingViewModel();
         case DorveTo.Core.Common.Domain.Input.InputMode.WaterDrawing:
            return CreateWaterDrawingTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.TinEditing:
            return CreateTinEditingController();
         case DorveTo.Core.Common.Domain.Input.InputMode.ExtractCutFillArea:
            return CreateCutFillExtractionTask();
         case DorveTo.Core.Common.Domain.Input.InputMode.ExtractLevel:
            return CreateLevelExtractionTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.RemoveObject:
            return CreateTinTerrainRemoveInput();
         case DorveTo.Core.Common.Domain.Input.InputMode.InterpolateZ:
            return CreateFeatureEditTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.CircleDrawing:
            return CreateBoundaryCircleDrawingTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.RectangleDrawing:
            return CreateRectangleDrawTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.OffsetLine:
            return CreateOffsetLineMode();
         case DorveTo.Core.Common.Domain.Input.InputMode.ProfileLineDrawing:
            return CreateProfileLineDrawingTool();
         case DorveTo.Core.Common.Domain.Input.InputMode.ProfileLineEditing:
            return CreateProfileLineEditor();
         default:
            // The resolved string is passed as the parameter name, and the offending mode travels
            // with the exception as its actual value.
            throw new System.ArgumentOutOfRangeException(StringResolver.ResolveString(-1973152235), mode, null);
      }
   }

   /// <summary>
   /// The default mode needs nothing but the service locator.
   /// </summary>
   private ItemInputHandler CreateItemInputHandler()
   {
      return new ItemInputHandler(_serviceLocator);
   }

   private PointDrawingTool CreatePointDrawingTool()
   {
      return new PointDrawingTool(_serviceLocator, _converterFactory, _observableList, _styleWriter, _itemCollection, _snappingState, _pagedSource);
   }

   private PolylineDrawingMode CreatePolylineDrawingMode()
   {
      // The polyline, boundary and surface tools receive the same fourteen dependencies in the
      // same order, so a signature change to one is likely needed in all three builders.
      return new PolylineDrawingMode(_currentValueSource, _serviceLocator, _unitSettings, _snapCalculator, _converterFactory, _drawingStyle, _objectSource, _pathPlanner, _lineDrawingState, _observableList, _styleWriter, _snappingState, _pagedSource, _toastPresenter);
   }

   private BoundaryDrawingTool CreateBoundaryDrawingTool()
   {
      return new BoundaryDrawingTool(_currentValueSource, _serviceLocator, _unitSettings, _snapCalculator, _converterFactory, _drawingStyle, _objectSource, _pathPlanner, _lineDrawingState, _observableList, _styleWriter, _snappingState, _pagedSource, _toastPresenter);
   }

   private SurfaceDrawingTool CreateSurfaceDrawingTool()
   {
      return new SurfaceDrawingTool(_currentValueSource, _serviceLocator, _unitSettings, _snapCalculator, _converterFactory, _drawingStyle, _objectSource, _pathPlanner, _lineDrawingState, _observableList, _styleWriter, _snappingState, _pagedSource, _toastPresenter);
   }

   private ArcDrawingTool CreateArcDrawingTool()
   {
      // Unlike the line drawing tools, the arc tool draws through the drawing factory, edge
      // colorizer, selection state and graphics layer rather than the snap calculator and path
      // planner.
      return new ArcDrawingTool(_serviceLocator, _converterFactory, _drawingStyle, _drawingFactory, _edgeColorizer, _selectionState, _graphicsLayer, _styleWriter, _observableList, _snappingState, _pagedSource);
   }

   private SlopeInputHandler CreateSlopeInputHandler()
   {
      // The slope, distance and height measuring handlers take the same ten arguments in the same
      // order.
      return new SlopeInputHandler(_serviceLocator, _unitSettings, _drawingStyle, _objectSource, _listSelection, _projectItemNamer, _itemFactory, _labelBuilder, _snappingState, _eventStreamProvider);
   }

   private DistanceMeasuringMode CreateDistanceMeasuringMode()
   {
      return new DistanceMeasuringMode(_serviceLocator, _unitSettings, _drawingStyle, _objectSource, _listSelection, _projectItemNamer, _itemFactory, _labelBuilder, _snappingState, _eventStreamProvider);
   }

   private HeightMeasuringMode CreateHeightMeasuringMode()
   {
      return new HeightMeasuringMode(_serviceLocator, _unitSettings, _drawingStyle, _objectSource, _listSelection, _projectItemNamer, _itemFactory, _labelBuilder, _snappingState, _eventStreamProvider);
   }

   private PointLayer CreatePointLayer()
   {
      // The area selection mode is the only workflow given _dataProvider.
      return new PointLayer(_serviceLocator, _drawingStyle, _drawingFactory, _objectSource, _graphicsLayer, _dataProvider, _pagedSource);
   }

   private SelectionSyncBehavior CreateSelectionSyncBehavior()
   {
      return new SelectionSyncBehavior(_serviceLocator, _styleWriter, _entityVisitor);
   }

   private TerrainModifierTool CreateTerrainModifierTool()
   {
      // Terrain replacement needs no selection check here and always returns a new tool.
      return new TerrainModifierTool(_serviceLocator, _drawingStyle, _drawingFactory, _objectSource, _graphicsLayer, _listSelection, _projectItemNamer, _itemFactory, _statisticsProvider, _pagedSource, _eventStreamProvider);
   }

   private SnapTool CreateSnapTool()
   {
      // The selection check runs before GetInputModeGuard is reached, so a failed selection
      // returns null without ever creating the shared guard.
      var a = GetSingleSelectedNode();
      if (a == null)
      {
         return null;
      }
      // The snap tool takes _pagedSource and then _snappingState, while the XY and Z editing modes
      // take no paged source. The selected node is always the last argument.
      return new SnapTool(_serviceLocator, _timedEventSource, _flightController, _drawingFactory, _edgeColorizer, _graphicsLayer, _drawingLayer, _selectionState, _selectionFilterSource, GetInputModeGuard(), _observableList, _styleWriter, _changeApplier, _itemCollection, _itemVisibility, _pagedSource, _snappingState, _toastPresenter, a);
   }

   private XYEditingMode CreateXYEditingMode()
   {
      // The XY editing mode uses the same single-node rule as the snap tool, and it returns null
      // when that rule fails.
      var a = GetSingleSelectedNode();
      if (a == null)
      {
         return null;
      }
      return new XYEditingMode(_serviceLocator, _timedEventSource, _flightController, _drawingFactory, _edgeColorizer, _graphicsLayer, _drawingLayer, _selectionState, _selectionFilterSource, GetInputModeGuard(), _observableList, _styleWriter, _changeApplier, _itemCollection, _itemVisibility, _snappingState, _toastPresenter, a);
   }

   private ZEditingMode CreateZEditingMode()
   {
      // Same selection rule as the XY editing mode; the two constructors receive identical
      // argument lists.
      var a = GetSingleSelectedNode();
      if (a == null)
      {
         return null;
      }
      return new ZEditingMode(_serviceLocator, _timedEventSource, _flightController, _drawingFactory, _edgeColorizer, _graphicsLayer, _drawingLayer, _selectionState, _selectionFilterSource, GetInputModeGuard(), _observableList, _styleWriter, _changeApplier, _itemCollection, _itemVisibility, _snappingState, _toastPresenter, a);
   }

   /// <summary>
   /// Copies the selection into a list so it is enumerated only once.
   /// SelectionRules.IsSpecialSelection alone decides whether it qualifies, and the first element
   /// is then returned. Indexing b[0] assumes that rule never accepts an empty list, because an
   /// empty list would throw here. For example, a qualifying selection of three nodes returns the
   /// first of them.
   /// </summary>
   private ITreeNode GetSingleSelectedNode()
   {
      var b = _itemCollection.GetItems().ToList();
      if (!SelectionRules.IsSpecialSelection(b))
      {
         return null;
      }
      return b[0];
   }

   private LineSplittingViewModel CreateLineSplittingViewModel()
   {
      // This uses GetItems, not GetBaseItems, and applies a different rule from the single-node
      // check.
      var b = _itemCollection.GetItems().ToList();
      if (!SelectionRules.IsSingleTypedSelection(b))
      {
         return null;
      }
      // The split view model receives the SelectedItem of the first entry rather than the entry
      // itself.
      var a = b[0].SelectedItem;
      return new LineSplittingViewModel(_serviceLocator, _graphicsLayer, _edgeColorizer, _drawingFactory, _drawingLayer, _selectionState, _changeApplier, _itemVisibility, _entityVisitor, _itemFactory, _itemCollection, _observableList, a);
   }

   private WaterDrawingTool CreateWaterDrawingTool()
   {
      // Water drawing and level extraction need no selection and always produce a new workflow.
      return new WaterDrawingTool(_listSelection, _unitSettings, _tolerancePolicy, _projectItemNamer, _itemFactory, _eventStreamProvider, _serviceLocator);
   }

   private CutFillExtractionTask CreateCutFillExtractionTask()
   {
      // Items are filtered by type before counting, so other selected items are ignored. For
      // example, a selection holding one ICompositeItem and one other item has a count of 1 and
      // proceeds, while two composite items give null.
      var b = _itemCollection.GetBaseItems().OfType<ICompositeItem>().ToList();
      if (b.Count != 1)
      {
         return null;
      }

      var a = b[0];
      return new CutFillExtractionTask(_listSelection, _serviceLocator, _geometryTransformer, _unitSettings, _itemResolver, _drawingStyle, _fileDialogService, _projectItemNamer, _observableList, _progressDialogService, _itemFactory, _statisticsProvider, _pagedSource, _eventStreamProvider, _fileDownloader, a);
   }

   private TinEditingController CreateTinEditingController()
   {
      // Same filter-then-count rule as the cut/fill task, here applied to IMarkerStyle items.
      var b = _itemCollection.GetBaseItems().OfType<IMarkerStyle>().ToList();
      if (b.Count != 1)
      {
         return null;
      }

      var a = b[0];
      return new TinEditingController(_currentValueSource, _serviceLocator, _drawingFactory, _edgeColorizer, _graphicsLayer, _drawingLayer, _observableList, _itemFactory, _styleWriter, _itemVisibility, _editModeStore, _toastPresenter, a);
   }

   private LevelExtractionTool CreateLevelExtractionTool()
   {
      return new LevelExtractionTool(_unitSettings, _tolerancePolicy, _serviceLocator);
   }

   private TinTerrainRemoveInput CreateTinTerrainRemoveInput()
   {
      // Object removal works without a selection check and is one of the workflows given the
      // geometry transformer.
      return new TinTerrainRemoveInput(_listSelection, _serviceLocator, _geometryTransformer, _unitSettings, _timedEventSource, _projectItemNamer, _itemFactory, _statisticsProvider, _pagedSource, _eventStreamProvider);
   }

   private FeatureEditTool CreateFeatureEditTool()
   {
      // Here the count is taken over all base items before any type test. A selection of one
      // primary item plus one other item therefore gives null, unlike the filtered count in the
      // cut/fill builder.
      var b = _itemCollection.GetBaseItems();
      if (b.Count != 1)
      {
         return null;
      }

      var a = System.Linq.Enumerable.First(b);
      // The single item must also pass SelectionRules.IsPrimaryItem. Otherwise no edit tool is
      // made.
      if (!SelectionRules.IsPrimaryItem(a))
      {
         return null;
      }
      // This is the only builder outside the node editing modes that shares the cached input mode
      // guard.
      return new FeatureEditTool(_serviceLocator, _selectionFilterSource, _edgeColorizer, GetInputModeGuard(), _observableList, _styleWriter, _itemVisibility, a);
   }

   private BoundaryCircleDrawingTool CreateBoundaryCircleDrawingTool()
   {
      // The circle tool is the only workflow that receives the elevation grid.
      return new BoundaryCircleDrawingTool(_serviceLocator, _elevationGrid, _unitSettings, _snapCalculator, _converterFactory, _drawingStyle, _edgeColorizer, _selectionState, _lineDrawingState, _snappingState, _pagedSource);
   }

   private RectangleDrawTool CreateRectangleDrawTool()
   {
      return new RectangleDrawTool(_serviceLocator, _unitSettings, _snapCalculator, _drawingStyle, _edgeColorizer, _converterFactory, _lineDrawingState, _observableList, _styleWriter, _snappingState, _pagedSource);
   }

   private OffsetLineMode CreateOffsetLineMode()
   {
      // Same exactly-one rule over unfiltered base items as the feature edit tool.
      var b = _itemCollection.GetBaseItems();
      if (b.Count != 1)
      {
         return null;
      }

      var a = System.Linq.Enumerable.First(b);
      // This builder applies the list variant of the primary item rule instead of IsPrimaryItem.
      if (!SelectionRules.IsPrimaryItemOfList(a))
      {
         return null;
      }
      // The offset line mode is the only workflow given the notifier and the offset settings.
      return new OffsetLineMode(_serviceLocator, _unitSettings, _snapCalculator, _drawingStyle, _objectSource, _listSelection, _notifier, _offsetSettings, _observableList, _itemFactory, _pagedSource, _eventStreamProvider, a);
   }

   private ProfileLineDrawingTool CreateProfileLineDrawingTool()
   {
      // Drawing a new profile line needs no selection, whereas editing one requires exactly one
      // styled layer to be selected.
      return new ProfileLineDrawingTool(_serviceLocator, _drawingStyle, _drawingFactory, _objectSource, _graphicsLayer, _listSelection, _projectItemNamer, _itemProvider, _itemFactory, _itemCollection, _snappingState, _pagedSource, _eventStreamProvider);
   }

   private ProfileLineEditor CreateProfileLineEditor()
   {
      var b = _itemCollection.GetBaseItems();
      if (b.Count != 1)
      {
         return null;
      }

      // The as cast turns a single selected item of any other type into null, so the method
      // returns null both for a wrong count and for a wrong type.
      var a = System.Linq.Enumerable.First(b) as IStyledLayer;
      if (a != null)
      {
         // The profile line editor is the only workflow that receives _valueResolver.
         return new ProfileLineEditor(_serviceLocator, _selectionFilterSource, _timedEventSource, _flightController, _edgeColorizer, _selectionState, _valueResolver, _observableList, _itemProvider, _styleWriter, _itemCollection, _itemVisibility, _snappingState, _toastPresenter, a);
      }
      return null;
   }
}
