/*
 * Derives a GUI mode from three flags: document open, document has extent, and a live flag that
 * the first unit stream sets and the second clears. Each source change replaces one flag,
 * recomputes the mode and pushes it through a subject whose repeats are filtered, merged with a
 * refresh subject that is not filtered. The two boolean streams are derived from that merged mode
 * stream. Initialize re-announces the current mode and requests a snapshot.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Toolkit.Observable;

sealed class ApplicationModeManager : IGuiModeSource, IActionable
{
  public ApplicationModeManager(
    IUnitObservables unitObservables,
    IDocumentSession documentSession,
    IDocumentModel documentModel)
  {
    // Subscribers can only attach after construction, so the mode pushed by this reset reaches no
    // one.
    ApplicationViewModel_StateReset();

    // The refresh subject is merged after the distinct filter, so Initialize can re-send a mode
    // equal to the last one.
    _applicationGuiModeChanged =
      _applicationModeChangedInternal.DistinctUntilChanged().Merge(_applicationModeRefresh);
    unitObservables.FirstUnitStream().Subscribe(FirstUnitStream_Changed);
    unitObservables.SecondUnitStream().Subscribe(SecondUnitStream_Changed);
    documentSession.IsOpenChanges().Subscribe(DocumentSession_IsOpenHasChanged);
    documentModel.ForHasExtent().Subscribe(WorkspaceViewModel_HasCanvasHasChanged);
  }

  ApplicationGuiMode IGuiModeSource.GetGuiMode() => ApplicationMode;

  IObservable<ApplicationGuiMode> IGuiModeSource.GuiModeChanges() => ApplicationModeChanged;

  /// <summary>
  /// Emits once each time the mode enters the NoCanvas/Normal group; a move from NoCanvas to Normal
  /// emits nothing, so Idle, NoCanvas, Normal, Idle, Normal yields two values.
  /// </summary>
  IObservable<ObservableBoolean> IGuiModeSource.BooChanges() =>
    ApplicationModeChanged.Select(IsOwnedByPrimitiveTool).DistinctUntilChanged().Where(isOwned => isOwned).Select(_ => ObservableBoolean.Default);

  IObservable<ObservableBoolean> IGuiModeSource.BooUpdates() => _addNewSnapshotRequest.Merge(AddFieldInteraction());

  /// <summary>
  /// Flags are checked in order, so the first flag outranks the others: (false,true,true) gives
  /// Unlicensed, (true,true,false) gives Idle, and (true,false,true) gives NoCanvas.
  /// </summary>
  private static ApplicationGuiMode ToGuiMode(FlagTriple applicationState)
  {
    if (!applicationState.GetFirst()) {
      return ApplicationGuiMode.Unlicensed;
    }

    if (!applicationState.GetThird()) {
      return ApplicationGuiMode.Idle;
    }

    return applicationState.GetSecond() ? ApplicationGuiMode.Normal : ApplicationGuiMode.NoCanvas;
  }

  private static bool IsOwnedByPrimitiveTool(ApplicationGuiMode mode) => mode == ApplicationGuiMode.NoCanvas || mode == ApplicationGuiMode.Normal;

  /// <summary>
  /// Reads the current state rather than anything carried with the emitted mode.
  /// </summary>
  private bool IsLiveNormalMode(ApplicationGuiMode mode) => mode == ApplicationGuiMode.Normal && ApplicationState.GetThird();

  private IObservable<ObservableBoolean> AddFieldInteraction() =>
    ApplicationModeChanged.Select(IsLiveNormalMode).DistinctUntilChanged().Where(isLive => isLive).Select(_ => ObservableBoolean.Default);

  void IActionable.Initialize()
  {
    RefreshApplicationMode();
    _addNewSnapshotRequest.OnNext(true);
  }

  private void ApplicationViewModel_StateReset() => SetApplicationState(new FlagTriple(false, false, false));

  private void FirstUnitStream_Changed(ObservableBoolean _) => UpdateStateAtCanvasLiveMode(true);

  private void SecondUnitStream_Changed(ObservableBoolean _)
  {
    // The check runs before the live flag is cleared, so it sees the mode as it was; a snapshot is
    // requested only from Unlicensed or NoCanvas.
    RequestSnapshotOutsideLiveMode();
    UpdateStateAtCanvasLiveMode(false);
  }

  private void RequestSnapshotOutsideLiveMode()
  {
    var mode = ApplicationMode;
    if (mode != ApplicationGuiMode.Normal && mode != ApplicationGuiMode.Idle) {
      _addNewSnapshotRequest.OnNext(true);
    }
  }

  private void DocumentSession_IsOpenHasChanged(bool isOpen) => UpdateStateAtDocumentOpen(isOpen);

  private void WorkspaceViewModel_HasCanvasHasChanged(bool hasCanvas) => UpdateStateAtCanvasModeExistenceChange(hasCanvas);

  private void IncrementApplicationModeSource() => _applicationModeChangedInternal.OnNext(ToGuiMode(ApplicationState));

  private void RefreshApplicationMode() => _applicationModeRefresh.OnNext(ApplicationMode);

  /// <summary>
  /// Each update rebuilds the triple, keeping two flags and replacing one; repeated equal modes,
  /// such as a canvas change while still Unlicensed, are dropped by the distinct filter.
  /// </summary>
  private void UpdateStateAtCanvasModeExistenceChange(bool hasCanvas) =>
    SetApplicationState(new FlagTriple(ApplicationState.GetFirst(), hasCanvas, ApplicationState.GetThird()));

  private void UpdateStateAtCanvasLiveMode(bool isLive) =>
    SetApplicationState(new FlagTriple(ApplicationState.GetFirst(), ApplicationState.GetSecond(), isLive));

  private void UpdateStateAtDocumentOpen(bool isOpen) =>
    SetApplicationState(new FlagTriple(isOpen, ApplicationState.GetSecond(), ApplicationState.GetThird()));

  private readonly IObservable<ApplicationGuiMode> _applicationGuiModeChanged;

  ApplicationGuiMode ApplicationMode => ToGuiMode(ApplicationState);

  IObservable<ApplicationGuiMode> ApplicationModeChanged => _applicationGuiModeChanged;

  private readonly Subject<ApplicationGuiMode> _applicationModeChangedInternal = new Subject<ApplicationGuiMode>();

  private readonly Subject<ApplicationGuiMode> _applicationModeRefresh = new Subject<ApplicationGuiMode>();

  private readonly Subject<ObservableBoolean> _addNewSnapshotRequest = new Subject<ObservableBoolean>();

  private FlagTriple ApplicationState = new FlagTriple(false, false, false);

  /// <summary>
  /// Every state write pushes a recomputed mode, so ApplicationMode and the stream stay in step.
  /// </summary>
  private void SetApplicationState(FlagTriple applicationState)
  {
    ApplicationState = applicationState;
    IncrementApplicationModeSource();
  }
}
