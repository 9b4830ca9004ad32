/*
 * Drives a map tool that tracks the current selection, shows a snap location with colored point
 * markers, and forwards selection groups to an item collection. The constructor pulls its services
 * from the service locator and builds a list of stream subscriptions that stay idle until
 * Subscribe attaches them. ExitDrawing disposes those subscriptions again, clears the markers and
 * emits on the exit stream. Selection and measurement events feed RefreshLocation and
 * UpdateSelectionGroup, which share the current location, previous location, export pipeline and
 * selection group fields. Subclasses plug in through the abstract gates and through the Core hooks
 * that the IAsyncWorkflow and IInputController members forward to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// Holds the input and workflow state of one map tool; the stream handlers below run only after
/// Subscribe has attached the subscriptions built in the constructor.
/// </summary>
internal abstract class SurveyMapViewModelBase : IAsyncWorkflow, IInputController
{
	#region Constructor

	protected SurveyMapViewModelBase(IServiceLocator serviceLocator)
	{
		_messageSender = serviceLocator.GetSelector();
		_flightController = serviceLocator.GetFormatter();
		_drawingLayer = serviceLocator.GetRepository();
		_selectionState = serviceLocator.GetReader();
		_drawingFactory = serviceLocator.GetValidator();
		_graphicsLayer = serviceLocator.GetBuilder();
		_fileDialogService = serviceLocator.GetAdapter();
		_projectStorageState = serviceLocator.GetWriter();
		_changeApplier = serviceLocator.GetChangeApplier();
		_itemCollection = serviceLocator.GetMapper();
		_meshBuilder = serviceLocator.GetSerializer();
		_itemResolver = serviceLocator.GetCache();
		_clipboardService = serviceLocator.GetScheduler();
		// Position changes pass through DistinctUntilChanged, so a repeated position is not
		// re-emitted to GetItemIdChanges listeners, even when the pipeline behind it changed.
		_itemIdChanges = _locationSubject.DistinctUntilChanged();

		var timedEventSource = serviceLocator.GetConverter();
		var drawingStateSource = serviceLocator.GetFilter();
		// The cancel subscription is built separately but goes into the same list, so it is
		// attached and disposed together with the others.
		IObservableSubscription cancelledSubscription = new ObservableSubscription<ObservableBoolean>(
			timedEventSource.StoppedStream(), _ => HandleDrawingCancelled());

		// Each subscription here only pairs a stream with a handler; nothing is attached until
		// Subscribe runs, and Unsubscribe disposes them all.
		subscriptions.Add(new ObservableSubscription<IReadOnlyList<ISelectableItem>>(
			_selectionState.SelectedListStream(), OnSelectedItemsChanged));
		subscriptions.Add(cancelledSubscription);
		subscriptions.Add(new ObservableSubscription<Measurement2?>(
			_selectionState.SelectedJnaStream(), OnMeasurementChanged));
		subscriptions.Add(new ObservableSubscription<ObservableBoolean>(
			timedEventSource.FailedStream(), _ => PublishCurrentSelection()));
		subscriptions.Add(new ObservableSubscription<IReadOnlyList<IItemHandle>>(
			drawingStateSource.GetItemHandles(), OnItemsRemoved));
		subscriptions.Add(new ObservableSubscription<ObservableBoolean>(
			timedEventSource.DelayedStream(TimeSpan.FromMilliseconds(500d)), _ => CopyLabelsToClipboard()));
		subscriptions.Add(new ObservableSubscription<ObservableBoolean>(
			timedEventSource.CompletedStream(), OnDrawingCompleted));
		subscriptions.Add(new ObservableSubscription<ISet<IFlagProvider2>>(
			serviceLocator.GetReader().SelectedSetStream(), ApplySelectionGroups));
		subscriptions.Add(new ObservableSubscription<bool>(
			serviceLocator.GetStatusMonitor().ObserveStatus(), ApplyDrawingMode));

		// The stream exposed through IsActiveChanges is the exit subject itself with no filtering,
		// so every NotifyExited call reaches listeners.
		_exitChanges = _exitSubject;
	}

	#endregion

	#region Fields

	/// <summary>
	/// Full-opacity magenta marks a vertex location.
	/// </summary>
	private static readonly Color PrimaryMarkerColor = Colors.Magenta;
	/// <summary>
	/// Edge and face snaps use the same half-opacity magenta, so the two look identical on
	/// the map.
	/// </summary>
	private static readonly Color SecondaryMarkerColor = ColorFacade.GetCopyWithOpacity(Colors.Magenta, 0.5);
	private static readonly Color TertiaryMarkerColor = ColorFacade.GetCopyWithOpacity(Colors.Magenta, 0.5);

	/// <summary>
	/// Protected so subclasses can add their own subscriptions; anything added before Subscribe
	/// runs is attached and disposed along with the base ones.
	/// </summary>
	protected readonly List<IObservableSubscription> subscriptions = new List<IObservableSubscription>();
	private readonly ISubject<bool> _exitSubject = new Subject<bool>();
	private readonly ISubject<Vector32?> _locationSubject = new Subject<Vector32?>();
	/// <summary>
	/// Small markers for the vertices of the item under the location; ShowLocation fills this list
	/// and ClearMarkers empties it.
	/// </summary>
	private readonly List<IPlottedItem> _vertexMarkers = new List<IPlottedItem>();

	private readonly IMessageSender _messageSender;
	private readonly IMeshBuilder _meshBuilder;
	private readonly ISelectionState _selectionState;
	private readonly IFlightController _flightController;
	private readonly GraphicsLayer _graphicsLayer;
	private readonly IDrawingFactory _drawingFactory;
	private readonly IFileDialogService _fileDialogService;
	private readonly IChangeApplier _changeApplier;
	private readonly DrawingLayer _drawingLayer;
	private readonly IItemResolver _itemResolver;
	private readonly IItemCollection3 _itemCollection;
	private readonly IProjectStorageState _projectStorageState;
	private readonly IClipboardService _clipboardService;
	/// <summary>
	/// Large marker at the location itself; null while nothing is shown.
	/// </summary>
	private IPlottedItem _locationMarker;
	/// <summary>
	/// Set by UpdateExportPipeline to a pipeline for the first qualifying selected item, or to
	/// null.
	/// </summary>
	private ExportPipeline _exportPipeline;
	private BreaklineStatus _drawingMode;
	private ITreeNode _selectionGroup;
	private ContextPair _currentLocation;
	/// <summary>
	/// Holds the last non-null location; RefreshLocation never overwrites it with null.
	/// </summary>
	private ContextPair _previousLocation;
	private readonly IObservable<Vector32?> _itemIdChanges;
	private bool _isShiftHeld;
	private bool _isCtrlHeld;
	private readonly IObservable<bool> _exitChanges;

	#endregion

	#region Properties

	public BreaklineStatus DrawingMode => _drawingMode;

	protected void SetDrawingMode(BreaklineStatus drawingMode) => _drawingMode = drawingMode;

	protected ITreeNode GetSelectionGroup() => _selectionGroup;

	private void SetSelectionGroup(ITreeNode selectionGroup) => _selectionGroup = selectionGroup;

	protected ContextPair GetCurrentLocation() => _currentLocation;

	protected void SetCurrentLocation(ContextPair location) => _currentLocation = location;

	protected ContextPair GetPreviousLocation() => _previousLocation;

	private void SetPreviousLocation(ContextPair location) => _previousLocation = location;

	protected IObservable<Vector32?> GetItemIdChanges() => _itemIdChanges;

	protected bool GetIsShiftHeld() => _isShiftHeld;

	private void SetIsShiftHeld(bool isShiftHeld) => _isShiftHeld = isShiftHeld;

	protected bool GetIsCtrlHeld() => _isCtrlHeld;

	private void SetIsCtrlHeld(bool isCtrlHeld) => _isCtrlHeld = isCtrlHeld;

	private IObservable<bool> GetExitChanges() => _exitChanges;

	#endregion

	#region Abstract Methods

	protected abstract bool IsGroupingEnabled();
	protected abstract bool ShouldClearSelection();
	protected abstract bool CanPublishSelection();
	protected abstract bool GetInitialSelection();
	protected abstract bool CanUpdateSelectionGroup();
	protected abstract bool IsSnappingEnabled();
	protected abstract bool GetDefaultInputState();
	protected abstract bool GetCurrentInputState();
	protected abstract bool CanCopyLabels();
	protected virtual LogCategory2[] CreateStyleEntries() => new LogCategory2[0];
	protected abstract void OnListeningStarted();
	protected abstract void ResetDrawingState();
	protected abstract ToolKind GetPageKey();
	protected abstract void OnExitDrawingMode();
	protected abstract InputMode ReadInputMode();
	protected abstract ProjectItemType? ReadProjectItemType();

	#endregion

	#region IInputController

	/// <summary>
	/// Listeners receive true each time the tool exits through ExitDrawing.
	/// </summary>
	IObservable<bool> IInputController.IsActiveChanges() => GetExitChanges();

	InputMode IInputController.GetInputMode() => ReadInputMode();

	ProjectItemType? IInputController.GetItemType() => ReadProjectItemType();

	BreaklineStatus IInputController.GetBreaklineStatus() => DrawingMode;

	/// <summary>
	/// Only writes a trace entry naming this instance.
	/// </summary>
	void IInputController.Activate() =>
		ResourceLoader.CreateReader().Trace(ResourceLoader.GetResourceStream(), "Executed by: ", new object[] { this });

	/// <summary>
	/// Returns false when the tool stays in drawing mode, either because it is locked or because
	/// the user declined the warning.
	/// </summary>
	Task<bool> IInputController.ConfirmAsync() => LeaveDrawingModeAsync();

	/// <summary>
	/// Deactivation exits without the confirmation that ConfirmAsync asks for.
	/// </summary>
	void IInputController.Deactivate() => ExitDrawing();

	#endregion

	#region IAsyncWorkflow

	/// <summary>
	/// Each workflow entry point forwards to the Core hook named in its body, which does not always
	/// match the entry point's own name, so override the hook this mapping names.
	/// </summary>
	Task IAsyncWorkflow.OpenAsync() => ActivateCoreAsync();

	Task IAsyncWorkflow.CloseAsync() => InitializeCoreAsync();

	Task IAsyncWorkflow.ExportAsync() => LoadCoreAsync();

	Task IAsyncWorkflow.ImportAsync() => ShowCoreAsync();

	Task IAsyncWorkflow.RefreshAsync() => HideCoreAsync();

	/// <summary>
	/// The Ctrl-held flag (ShortcutBindings drives it from the Ctrl key) is stored in the ctrl-held
	/// field, and the Shift-held flag below (driven from the Shift key) in the shift-held field.
	/// PublishSelection reads the ctrl-held field to decide on grouping.
	/// </summary>
	Task IAsyncWorkflow.CtrlHeldChangedAsync(bool isCtrlHeld)
	{
		// The flag is stored before the hook runs, so the default hook's RefreshLocation and any
		// later PublishSelection already see the new state.
		SetIsCtrlHeld(isCtrlHeld);
		return CtrlHeldChangedCoreAsync(isCtrlHeld);
	}

	Task IAsyncWorkflow.ShiftHeldChangedAsync(bool isShiftHeld)
	{
		// Stored first for the same reason; subclasses read it through GetIsShiftHeld.
		SetIsShiftHeld(isShiftHeld);
		return ShiftHeldChangedCoreAsync(isShiftHeld);
	}

	Task IAsyncWorkflow.StartAsync() => SaveCoreAsync();

	Task IAsyncWorkflow.StopAsync() => CloseCoreAsync();

	Task IAsyncWorkflow.PauseAsync() => RefreshCoreAsync();

	Task IAsyncWorkflow.ResumeAsync() => ValidateCoreAsync();

	Task IAsyncWorkflow.ConnectAsync() => DisposeCoreAsync();

	Task IAsyncWorkflow.DisconnectAsync() => DetachCoreAsync();

	Task IAsyncWorkflow.UploadAsync() => StopCoreAsync();

	Task IAsyncWorkflow.DownloadAsync() => PauseCoreAsync();

	Task IAsyncWorkflow.ValidateAsync() => ResumeCoreAsync();

	Task IAsyncWorkflow.ResetAsync() => UpdateCoreAsync();

	Task IAsyncWorkflow.CommitAsync() => OpenHelpLinkCoreAsync();

	Task IAsyncWorkflow.RollbackAsync() => SuspendCoreAsync();

	Task IAsyncWorkflow.CancelAsync() => CommitCoreAsync();

	#endregion

	#region Protected Functions

	protected virtual HashSet<IFlagProvider2> CreateSelectionSet() => new HashSet<IFlagProvider2>();

	/// <summary>
	/// Groups flag providers by the item they resolve to: providers of a point symbol are collected
	/// into one set, while any other item gets a single node with no providers. For example,
	/// providers a and b on point symbol P, plus c and d on line L, give two nodes, (P, {a, b}) and
	/// (L, null). Providers that do not resolve are dropped.
	/// </summary>
	protected virtual void ApplySelectionGroups(ISet<IFlagProvider2> flagProviders)
	{
		var groups = new Dictionary<IPropertyProvider, HashSet<IFlagProvider2>>();
		foreach (var flagProvider in flagProviders)
		{
			var item = _itemResolver.ResolveItem(flagProvider);
			if (item == null) continue;

			if (item is IPointSymbol)
			{
				if (!groups.ContainsKey(item))
				{
					groups.Add(item, new HashSet<IFlagProvider2>());
				}
				groups[item].Add(flagProvider);
			}
			else if (!groups.ContainsKey(item))
			{
				groups.Add(item, null);
			}
		}

		var nodes = new List<ITreeNode>();
		foreach (var group in groups)
		{
			// An empty set is passed on as null, the same as for non-point items.
			IEnumerable<IFlagProvider2> groupFlagProviders = group.Value == null || group.Value.Count == 0 ? null : group.Value;
			ITreeNode node = new ItemSelection(group.Key, groupFlagProviders);
			nodes.Add(node);
		}
		// An empty input yields an empty but non-null node list, which still takes
		// PublishSelection's add or remove path.
		PublishSelection(nodes);
	}

	protected virtual void ApplyDrawingMode(bool isDrawing)
	{
		if (isDrawing)
		{
			// The tool is set to none while the status is true; otherwise the page's own tool is
			// restored.
			_messageSender.SendAsync(ToolKind.None);
			return;
		}
		_messageSender.SendAsync(GetPageKey());
	}

	/// <summary>
	/// Opening runs the same leave check as ConfirmAsync and discards its result.
	/// </summary>
	protected virtual async Task ActivateCoreAsync()
	{
		await LeaveDrawingModeAsync();
	}

	/// <summary>
	/// A rebuild is queued only when the project has no unsaved changes, and the returned task
	/// completes without waiting for it.
	/// </summary>
	protected virtual Task InitializeCoreAsync()
	{
		if (!_projectStorageState.IsDirty())
		{
			SchedulerBridge.PostTaskFunc(_meshBuilder.RebuildAsync);
		}
		return Task.CompletedTask;
	}

	protected virtual Task LoadCoreAsync() => Task.CompletedTask;

	protected virtual Task ShowCoreAsync() => Task.CompletedTask;

	protected virtual Task HideCoreAsync() => Task.CompletedTask;

	protected virtual Task CtrlHeldChangedCoreAsync(bool isCtrlHeld)
	{
		RefreshLocation();
		return Task.CompletedTask;
	}

	protected virtual Task ShiftHeldChangedCoreAsync(bool isShiftHeld) => Task.CompletedTask;

	protected virtual Task SaveCoreAsync()
	{
		_flightController.Restart();
		return Task.CompletedTask;
	}

	protected virtual Task CloseCoreAsync() => Task.CompletedTask;

	protected virtual Task RefreshCoreAsync() => Task.CompletedTask;

	protected virtual Task ValidateCoreAsync() => Task.CompletedTask;

	protected virtual Task DisposeCoreAsync() => Task.CompletedTask;

	protected virtual Task DetachCoreAsync() => Task.CompletedTask;

	protected virtual Task StopCoreAsync() => Task.CompletedTask;

	protected virtual Task PauseCoreAsync() => Task.CompletedTask;

	protected virtual Task ResumeCoreAsync() => Task.CompletedTask;

	protected virtual Task UpdateCoreAsync() => Task.CompletedTask;

	/// <summary>
	/// Opens the project file through the shell when a project is open; any launch failure is
	/// logged and swallowed, so the task always completes successfully.
	/// </summary>
	protected virtual Task OpenHelpLinkCoreAsync()
	{
		if (_projectStorageState.IsOpen())
		{
			var fileName = _projectStorageState.GetFileName();
			try
			{
				Process.Start(fileName);
			}
			catch (Exception exception)
			{
				ExceptionReporter.LogException(exception, false);
			}
		}
		return Task.CompletedTask;
	}

	protected virtual Task SuspendCoreAsync() => Task.CompletedTask;

	protected virtual Task CommitCoreAsync() => Task.CompletedTask;

	/// <summary>
	/// With no selection group this passes null, which skips the publish path and can only reach
	/// the clear branch of PublishSelection.
	/// </summary>
	protected virtual void PublishCurrentSelection()
	{
		var selectionGroup = GetSelectionGroup();
		List<ITreeNode> nodes = selectionGroup == null ? null : new List<ITreeNode> { selectionGroup };
		PublishSelection(nodes);
	}

	protected virtual void OnDrawingEnded()
	{
	}

	/// <summary>
	/// Inside UpdateExportPipeline this default is always true, because that loop runs only when
	/// snapping is enabled; a subclass override is what actually filters candidates.
	/// </summary>
	protected virtual bool CanExport(ExportPipeline exportPipeline) => IsSnappingEnabled();

	/// <summary>
	/// The exit is emitted last, after the tool reset, subscription disposal, marker removal and
	/// subclass reset, so listeners see a fully reset tool.
	/// </summary>
	protected void ExitDrawing()
	{
		_messageSender.SendAsync(ToolKind.None);
		Unsubscribe();
		ClearMarkers();
		ResetDrawingState();
		NotifyExited();
	}

	/// <summary>
	/// Takes the location from the export pipeline's source when one exists, otherwise from the
	/// selected Kfl position with no pipeline, then redraws and emits only on change.
	/// </summary>
	protected void RefreshLocation()
	{
		UpdateExportPipeline();
		ContextPair location;
		if (_exportPipeline == null)
		{
			Vector32? position = _selectionState.GetSelectedKfl();
			location = position.HasValue ? new ContextPair(position.Value, null) : null;
		}
		else
		{
			location = new ContextPair(_exportPipeline.GetSource(), _exportPipeline);
		}

		// Change rules: null to null is no change, while null to a value or a value to null is a
		// change. Two values differ if their positions differ or their pipelines are not the same
		// instance. Since UpdateExportPipeline builds a new pipeline on each call, a location that
		// has a pipeline counts as changed on every refresh, even at the same position.
		var isChanged = false;
		if (GetCurrentLocation() == null)
		{
			if (location != null)
			{
				isChanged = true;
			}
		}
		else if (location != null)
		{
			if (GetCurrentLocation().GetFirst() != location.GetFirst()
			    || !ReferenceEquals(GetCurrentLocation().GetSecond(), location.GetSecond()))
			{
				isChanged = true;
			}
		}
		else
		{
			isChanged = true;
		}

		if (isChanged)
		{
			SetCurrentLocation(location);
			if (GetCurrentLocation() != null)
			{
				SetPreviousLocation(GetCurrentLocation());
			}
			// Markers are redrawn on every change, including a change to null, which just clears
			// them.
			ShowLocation(GetCurrentLocation());
			// Emits the position, or null when the location was cleared.
			_locationSubject.OnNext(GetCurrentLocation()?.GetFirst());
		}
	}

	/// <summary>
	/// Pushes the page's tool kind, the initial selection flag and the two input states to the
	/// services.
	/// </summary>
	protected void ConfigureServices()
	{
		var toolKind = GetPageKey();
		_messageSender.SendAsync(toolKind);
		_selectionState.SetSelectionEnabled(GetInitialSelection());
		_flightController.SetPaused(GetDefaultInputState());
		_flightController.SetLoop(GetCurrentInputState());
	}

	#endregion

	#region Private Functions

	private void UpdateLocation() => RefreshLocation();

	private void UpdateExportPipeline()
	{
		if (IsSnappingEnabled())
		{
			// The first selected item that resolves, can be labelled and passes CanExport wins. If
			// none qualifies, or snapping is disabled, the pipeline is reset to null.
			foreach (var selectedItem in _selectionState.GetSelectedList())
			{
				var item = _itemResolver.ResolveItem(selectedItem.GetStore());
				if (item == null || !LabelHelper.HasFlag(item)) continue;

				// A fresh pipeline is built for each candidate, so even an unchanged selection
				// produces a new instance each time.
				var exportPipeline = new ExportPipeline(selectedItem.GetConverter(), item, selectedItem.GetValidator());
				if (!CanExport(exportPipeline)) continue;

				_exportPipeline = exportPipeline;
				return;
			}
		}
		_exportPipeline = null;
	}

	private void ShowLocation(ContextPair location)
	{
		ClearMarkers();
		// A location without a pipeline, such as one from the selected Kfl position, clears the
		// markers but draws none.
		if (location == null || location.GetSecond() == null) return;

		var position = location.GetFirst();
		var colorScheme = location.GetSecond().GetOptions();
		Color color;
		// Vertex, edge and face schemes get the magenta variants; any other scheme falls back to a
		// fixed ARGB color.
		switch (colorScheme)
		{
			case ColorScheme.Vertex:
				color = PrimaryMarkerColor;
				break;
			case ColorScheme.Edge:
				color = SecondaryMarkerColor;
				break;
			case ColorScheme.Face:
				color = TertiaryMarkerColor;
				break;
			default:
				color = Color.FromArgb(255, 255, 100, 150);
				break;
		}

		_locationMarker = CreateLocationMarker(position, color);
		var vertices = new List<Vector32>();
		// Vertices come from the writer's style or stroke style; a writer of neither kind gets
		// only the location marker.
		if (location.GetSecond().GetWriter() is IStyledItem styledItem)
		{
			vertices = styledItem.GetStyle().ToList();
		}
		else if (location.GetSecond().GetWriter() is IStrokeStyleProvider strokeStyleProvider)
		{
			vertices = strokeStyleProvider.GetStrokeStyle().ToList();
		}

		foreach (var vertex in vertices)
		{
			// Vertex markers share the location color but use the small symbol size.
			_vertexMarkers.Add(CreateVertexMarker(vertex, color));
		}
	}

	/// <summary>
	/// Hands each marker to the graphics layer's Visit and drops the references, leaving both
	/// marker fields empty for the next ShowLocation.
	/// </summary>
	private void ClearMarkers()
	{
		if (_locationMarker != null)
		{
			_graphicsLayer.Visit(_locationMarker);
			_locationMarker = null;
		}
		foreach (var vertexMarker in _vertexMarkers)
		{
			_graphicsLayer.Visit(vertexMarker);
		}
		_vertexMarkers.Clear();
	}

	private IPlottedItem CreateLocationMarker(Vector32 position, Color color)
	{
		var marker = _drawingFactory.CreatePoint(position, true, color, ColorValue.Outline, PointSymbolSize.Large, false);
		// Markers are locked in the drawing layer right after creation.
		_drawingLayer.SetLocked(marker, true);
		return marker;
	}

	private IPlottedItem CreateVertexMarker(Vector32 position, Color color)
	{
		var marker = _drawingFactory.CreatePoint(position, true, color, ColorValue.Outline, PointSymbolSize.Small, false);
		_drawingLayer.SetLocked(marker, true);
		return marker;
	}

	/// <summary>
	/// None exits fully, Drawing defers to the subclass hook, Locked ignores the cancel, and any
	/// other status throws.
	/// </summary>
	private void HandleDrawingCancelled()
	{
		switch (DrawingMode)
		{
			case BreaklineStatus.None:
				ExitDrawing();
				return;
			case BreaklineStatus.Drawing:
				OnExitDrawingMode();
				return;
			case BreaklineStatus.Locked:
				return;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void Subscribe()
	{
		foreach (var subscription in subscriptions)
		{
			subscription.Subscribe();
		}
	}

	/// <summary>
	/// Disposes the subscriptions but keeps the list, so a later Subscribe calls Subscribe on the
	/// same objects.
	/// </summary>
	private void Unsubscribe()
	{
		foreach (var subscription in subscriptions)
		{
			subscription.Dispose();
		}
	}

	/// <summary>
	/// Grouping means Ctrl is held and grouping is enabled. When publishing is allowed and nodes
	/// are present, grouping removes the nodes from the collection; otherwise they are added. When
	/// nodes are null or publishing is refused, an empty array is added only if not grouping and
	/// ShouldClearSelection allows it; with Ctrl held, nothing happens.
	/// </summary>
	private void PublishSelection(IEnumerable<ITreeNode> nodes)
	{
		var isGrouping = GetIsCtrlHeld() && IsGroupingEnabled();
		if (CanPublishSelection() && nodes != null)
		{
			if (isGrouping)
			{
				_itemCollection.RemoveItems(nodes);
				return;
			}
			_itemCollection.AddRange(nodes);
			return;
		}

		if (!isGrouping && ShouldClearSelection())
		{
			_itemCollection.AddRange(Array.Empty<IPropertyProvider>());
		}
	}

	/// <summary>
	/// Services are configured before the subscriptions attach, and the subclass hook runs last,
	/// once all streams are live.
	/// </summary>
	private void StartListening()
	{
		ConfigureServices();
		Subscribe();
		OnListeningStarted();
	}

	/// <summary>
	/// None leaves at once, Drawing asks the user with the localized warning and leaves only on
	/// true, Locked refuses, and other values throw; ExitDrawing runs only when leaving.
	/// </summary>
	private async Task<bool> LeaveDrawingModeAsync()
	{
		bool canLeave;
		switch (DrawingMode)
		{
			case BreaklineStatus.None:
				canLeave = true;
				break;
			case BreaklineStatus.Drawing:
				var message = string.Format(MessageResources.LeaveDrawingMode_WarningMessage, Environment.NewLine);
				var caption = MessageResources.LeaveDrawingMode_WarningCaption;
				canLeave = await _fileDialogService.ExistsAsync(message, caption);
				break;
			case BreaklineStatus.Locked:
				canLeave = false;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		if (canLeave)
		{
			ExitDrawing();
		}
		return canLeave;
	}

	private void NotifyExited() => _exitSubject.OnNext(true);

	/// <summary>
	/// When allowed, builds a new group from CreateSelectionSet, which is empty by default. If the
	/// result is a different instance, the old group is applied with false and the new one with
	/// true; a null group is skipped. RefreshLocation runs even when updates are not allowed.
	/// </summary>
	private void UpdateSelectionGroup()
	{
		if (CanUpdateSelectionGroup())
		{
			var previousSelectionGroup = GetSelectionGroup();
			SetSelectionGroup(_meshBuilder.BuildMesh(CreateSelectionSet()));
			if (!ReferenceEquals(previousSelectionGroup, GetSelectionGroup()))
			{
				if (previousSelectionGroup != null)
				{
					_changeApplier.ApplyRemove(previousSelectionGroup.SelectedItem, previousSelectionGroup.GetItems(), false);
				}
				if (GetSelectionGroup() != null)
				{
					_changeApplier.ApplyRemove(GetSelectionGroup().SelectedItem, GetSelectionGroup().GetItems(), true);
				}
			}
		}
		RefreshLocation();
	}

	private void OnItemsRemoved(IReadOnlyList<IItemHandle> itemHandles)
	{
		// With no group set, the comparison is against null, so a handle with a null context only
		// resets a field that is already null.
		if (itemHandles.Any(itemHandle => ReferenceEquals(itemHandle.GetItemContext(), GetSelectionGroup()?.SelectedItem)))
		{
			SetSelectionGroup(null);
		}
	}

	private void CopyLabelsToClipboard()
	{
		if (CanCopyLabels())
		{
			// Null labels leave the clipboard unchanged.
			var labels = _meshBuilder.GetLabels();
			if (labels != null)
			{
				_clipboardService.SetText(labels, true);
			}
		}
	}

	/// <summary>
	/// The passed list is ignored; RefreshLocation reads the selection state again.
	/// </summary>
	private void OnSelectedItemsChanged(IReadOnlyList<ISelectableItem> selectedItems) => UpdateLocation();

	/// <summary>
	/// The measurement value is ignored; the change alone triggers the group rebuild.
	/// </summary>
	private void OnMeasurementChanged(Measurement2? measurement) => UpdateSelectionGroup();

	/// <summary>
	/// The default OnDrawingEnded does nothing, so completion has no effect unless a subclass
	/// overrides it.
	/// </summary>
	private void OnDrawingCompleted(ObservableBoolean value) => OnDrawingEnded();

	#endregion
}
