using PostSharp.Aspects;
using PostSharp.Aspects.Internals;
using PostSharp.Reflection;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// Owns at most one active input-mode handler at a time, along with the subscription to that
/// handler's active-state changes. It publishes mode and item-type changes and forwards every task
/// command to whichever handler is active.
/// </summary>
internal sealed class ProjectInputController : IProjectModeProvider, IInputModeGuard, ITaskCommandSet
{
    private readonly IInputHandlerFactory _handlerFactory;
    private readonly IObservable<InputMode> _inputModes;
    private IObservableSubscription _activeSubscription;
    private IAsyncWorkflow _activeHandler;
    private readonly Subject<ProjectItemType?> _projectItemTypeSubject = new Subject<ProjectItemType?>();
    private readonly Subject<InputMode> _inputModeSubject = new Subject<InputMode>();
    /// <summary>
    /// While this flag is closed, ResetToDefaultMode clears the active handler but does not bring
    /// up the Default mode in its place.
    /// </summary>
    private readonly CriticalSectionFlag _switchGuard = new CriticalSectionFlag(true);
    private readonly IObservable<ProjectItemType?> _projectItemTypes;

	public ProjectInputController(IGuiModeSource guiModeSource, IInputHandlerFactory handlerFactory)
    {
        _handlerFactory = handlerFactory;
        // DistinctUntilChanged means subscribers see a new item type only when it differs from the
        // last one published. Activating a second handler with the same item type raises nothing.
        _projectItemTypes = _projectItemTypeSubject.DistinctUntilChanged();
        // A switch that lands on the same mode as the last published one is not re-announced.
        _inputModes = _inputModeSubject.DistinctUntilChanged();
		// Any change from this source forces the Default mode. If the Default handler is already
		// active, ActivateInputMode does nothing.
		guiModeSource.BooChanges().Subscribe(new Action<ObservableBoolean>((ObservableBoolean c) =>
		{
			ActivateInputMode(InputMode.Default);
		}));
		// The handler is deactivated with the guard closed. The reset that its active-state change
		// triggers then leaves no handler, instead of reopening Default at once.
		guiModeSource.BooUpdates().Subscribe(new Action<ObservableBoolean>((ObservableBoolean d) =>
		{
			using (_switchGuard.CloseScope())
			{
				_activeHandler?.Deactivate();
			}
		}));
	}

	/// <summary>
	/// Returns true without any prompt when there is no handler, or when the requested mode is
	/// already active. Returns false, and leaves the current handler in place, when the active
	/// handler declines the switch.
	/// </summary>
	private async Task<bool> TrySwitchInputModeAsync(InputMode mode)
	{
		bool confirmed = true;
		if (_activeHandler != null)
		{
			if (_activeHandler.GetInputMode() == mode)
			{
				return true;
			}
			// The active handler may veto the switch. Nothing is torn down until it has answered.
			confirmed = await _activeHandler.ConfirmAsync();
		}
		if (confirmed)
		{
			// The old subscription is disposed before the new handler is activated. Otherwise a
			// later active-state change from the old handler would reset the mode the user just
			// switched to.
			_activeSubscription?.Dispose();
			ActivateInputMode(mode);
		}
		return confirmed;
	}

	/// <summary>
	/// Does nothing when the requested mode is already active. If the factory returns null, the
	/// previous handler and subscription stay as they were and nothing is published.
	/// </summary>
	private void ActivateInputMode(InputMode value)
	{
		if (_activeHandler?.GetInputMode() != value)
		{
			IAsyncWorkflow inputModeHandler = _handlerFactory.Create(value);
			if (inputModeHandler == null)
			{
				return;
			}
			// The subscription is in place before Activate runs, so an active-state change raised
			// during activation still reaches OnIsActiveChanged.
			_activeSubscription = new ObservableSubscription<bool>(inputModeHandler.IsActiveChanges(), OnIsActiveChanged);
			_activeSubscription.Subscribe();
			// _activeHandler is assigned before Activate. Code that reads the current mode during
			// activation therefore already sees the new handler.
			_activeHandler = inputModeHandler;
			inputModeHandler.Activate();
			// Publishing happens only after activation, so subscribers never observe a mode whose
			// handler has not been activated.
			_projectItemTypeSubject.OnNext(_activeHandler.GetItemType());
			_inputModeSubject.OnNext(_activeHandler.GetInputMode());
		}
	}

	/// <summary>
	/// Runs on any active-state change of the current handler. It drops the handler and
	/// subscription so that nothing keeps forwarding commands to it.
	/// </summary>
	private void ResetToDefaultMode()
	{
		_activeSubscription?.Dispose();
		_activeSubscription = null;
		_activeHandler = null;
		// While the guard is closed, as during a deactivation from the constructor's update stream
		// or during CanEnterMode, the controller is left with no handler rather than falling back
		// to Default.
		if (_switchGuard.IsOpen())
		{
			// _activeHandler is null at this point, so the Default handler is always created anew,
			// subject to the factory returning non-null.
			ActivateInputMode(InputMode.Default);
		}
	}

	/// <summary>
	/// The reported value is ignored: a change to either true or false resets the mode.
	/// </summary>
	private void OnIsActiveChanged(bool _)
	{
		ResetToDefaultMode();
	}

	IObservable<InputMode> IProjectModeProvider.InputModeChanges()
    {
        return _inputModes;
    }

    /// <summary>
    /// Returns null, not a default mode, when no handler is active, for example after a
    /// deactivation done with the guard closed.
    /// </summary>
    InputMode? IProjectModeProvider.CurrentInputMode()
    {
        if (_activeHandler != null)
        {
            return _activeHandler.GetInputMode();
        }
        return null;
    }

    public IObservable<ProjectItemType?> ProjectItemTypeChanges()
    {
        return _projectItemTypes;
    }

    /// <summary>
    /// Returns null when no handler is active. It also returns null when the active handler itself
    /// reports no item type.
    /// </summary>
    public ProjectItemType? CurrentProjectItemType()
    {
        if (_activeHandler != null)
        {
            return _activeHandler.GetItemType();
        }
        return null;
    }

    /// <summary>
    /// The guard closes only for the part of TrySwitchInputModeAsync that runs before it first
    /// yields. The using block ends as soon as the task is returned, which happens at the first
    /// incomplete await, such as waiting for ConfirmAsync.
    /// </summary>
    Task<bool> IInputModeGuard.CanEnterMode(InputMode mode)
    {
		using (_switchGuard.CloseScope())
		{
			return TrySwitchInputModeAsync(mode);
		}
	}

    /// <summary>
    /// Each command below follows the same pattern. It builds interception arguments holding the
    /// call's identifier, method descriptor and binding, then starts a state machine that awaits
    /// the aspect. The aspect reaches the matching private ...Core method through the binding.
    /// </summary>
    Task ITaskCommandSet.OpenProject()
    {
        // Here OpenProject is routed through OpenProjectBinding to OpenProjectCore, which calls
        // OpenAsync on the active handler.
        OpenProjectStateMachine stateMachine = new OpenProjectStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        // -1 marks a state machine that has not yet started.
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685254L);
        // This local is always null, so the state machine's Binding field is null. The binding the
        // aspect uses travels in TypedBinding instead.
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAE;
        stateMachine.InterceptionArgs.TypedBinding = OpenProjectBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        // Start runs MoveNext synchronously up to the first incomplete await. An exception thrown
        // by the aspect ends up on the returned task, not on the caller's stack.
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Routed to CloseProjectCore, which calls CloseAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.CloseProject()
    {
        CloseProjectStateMachine stateMachine = new CloseProjectStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685255L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAF;
        stateMachine.InterceptionArgs.TypedBinding = CloseProjectBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Pause is routed to SaveProjectCore, which calls ExportAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Pause()
    {
        SaveProjectStateMachine stateMachine = new SaveProjectStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685256L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAG;
        stateMachine.InterceptionArgs.TypedBinding = SaveProjectBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Resume is routed to ValidateProjectCore, which calls ImportAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Resume()
    {
        ValidateProjectStateMachine stateMachine = new ValidateProjectStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685257L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAH;
        stateMachine.InterceptionArgs.TypedBinding = ValidateProjectBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Routed to ExportProjectCore, which calls PublishAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.ExportProject()
    {
        ExportProjectStateMachine stateMachine = new ExportProjectStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685258L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAI;
        stateMachine.InterceptionArgs.TypedBinding = ExportProjectBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// The flag is carried as Arg0 of an Arguments&lt;bool&gt;. SetAutoSaveBinding reads it back
    /// from there and passes it to CtrlHeldChangedAsync.
    /// </summary>
    Task ITaskCommandSet.CtrlHeldChanged(bool isCtrlHeld)
    {
        SetAutoSaveStateMachine stateMachine = new SetAutoSaveStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, new Arguments<bool>
        {
            Arg0 = isCtrlHeld
        }))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685259L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAJ;
        stateMachine.InterceptionArgs.TypedBinding = SetAutoSaveBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// The flag is carried as Arg0 of an Arguments&lt;bool&gt;. SetLiveModeBinding reads it back
    /// from there and passes it to ShiftHeldChangedAsync.
    /// </summary>
    Task ITaskCommandSet.ShiftHeldChanged(bool isShiftHeld)
    {
        SetLiveModeStateMachine stateMachine = new SetLiveModeStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, new Arguments<bool>
        {
            Arg0 = isShiftHeld
        }))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685260L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAK;
        stateMachine.InterceptionArgs.TypedBinding = SetLiveModeBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Close is routed to BeginSurveyCore, which calls StartAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Close()
    {
        BeginSurveyStateMachine stateMachine = new BeginSurveyStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685261L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAL;
        stateMachine.InterceptionArgs.TypedBinding = BeginSurveyBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Routed to EndSurveyCore, which calls FinishAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.EndSurvey()
    {
        EndSurveyStateMachine stateMachine = new EndSurveyStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685262L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAM;
        stateMachine.InterceptionArgs.TypedBinding = EndSurveyBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Routed to RefreshProjectCore, which calls ReloadAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.RefreshProject()
    {
        RefreshProjectStateMachine stateMachine = new RefreshProjectStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685263L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAN;
        stateMachine.InterceptionArgs.TypedBinding = RefreshProjectBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Save is routed to ResetProjectCore, which calls ResumeAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Save()
    {
        ResetProjectStateMachine stateMachine = new ResetProjectStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685264L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAO;
        stateMachine.InterceptionArgs.TypedBinding = ResetProjectBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Reset is routed to StartSessionCore, which calls ConnectAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Reset()
    {
        StartSessionStateMachine stateMachine = new StartSessionStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685265L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAP;
        stateMachine.InterceptionArgs.TypedBinding = StartSessionBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Initialize is routed to StopSessionCore, which calls DisconnectAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Initialize()
    {
        StopSessionStateMachine stateMachine = new StopSessionStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685266L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAQ;
        stateMachine.InterceptionArgs.TypedBinding = StopSessionBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Shutdown is routed to PauseSessionCore, which calls UploadAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Shutdown()
    {
        PauseSessionStateMachine stateMachine = new PauseSessionStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685267L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAR;
        stateMachine.InterceptionArgs.TypedBinding = PauseSessionBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Validate is routed to ResumeSessionCore, which calls DownloadAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Validate()
    {
        ResumeSessionStateMachine stateMachine = new ResumeSessionStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685268L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAS;
        stateMachine.InterceptionArgs.TypedBinding = ResumeSessionBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Refresh is routed to CalibrateCore, which calls ValidateAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Refresh()
    {
        CalibrateStateMachine stateMachine = new CalibrateStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685269L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAT;
        stateMachine.InterceptionArgs.TypedBinding = CalibrateBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Sync is routed to LockProjectCore, which calls ResetAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Sync()
    {
        LockProjectStateMachine stateMachine = new LockProjectStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685270L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAU;
        stateMachine.InterceptionArgs.TypedBinding = LockProjectBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Update is routed to UnlockProjectCore, which calls CommitAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.Update()
    {
        UnlockProjectStateMachine stateMachine = new UnlockProjectStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685271L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAV;
        stateMachine.InterceptionArgs.TypedBinding = UnlockProjectBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Routed to ArchiveProjectCore, which calls ArchiveAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.ArchiveProject()
    {
        ArchiveProjectStateMachine stateMachine = new ArchiveProjectStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685272L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAW;
        stateMachine.InterceptionArgs.TypedBinding = ArchiveProjectBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Routed to DiscardChangesCore, which calls DiscardAsync on the active handler.
    /// </summary>
    Task ITaskCommandSet.DiscardChanges()
    {
        DiscardChangesStateMachine stateMachine = new DiscardChangesStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.State = -1;
        ((AdviceArgs)(stateMachine.InterceptionArgs = new AsyncMethodInterceptionArgsImpl(this, Arguments.Empty))).DeclarationIdentifier = new DeclarationIdentifier(7066532880645685273L);
        AsyncMethodBinding asyncMethodBinding = null;
        ((MethodInterceptionArgs)stateMachine.InterceptionArgs).Method = AspectHolderF.MethodAX;
        stateMachine.InterceptionArgs.TypedBinding = DiscardChangesBinding.Instance;
        stateMachine.Binding = asyncMethodBinding;
        stateMachine.Owner = this;
        AsyncTaskMethodBuilder builder = stateMachine.Builder;
        builder.Start(ref stateMachine);
        Task task = stateMachine.Builder.Task;
        return task;
    }

    /// <summary>
    /// Each ...Core method reads _activeHandler at the moment the aspect invokes it, not when the
    /// command was issued. With no active handler the command completes at once and does nothing.
    /// </summary>
    private Task OpenProjectCore()
    {
        // If the handler itself returns a null task, ?? also substitutes a completed task, so
        // callers never await null.
        return _activeHandler?.OpenAsync() ?? Task.CompletedTask;
    }

    private Task CloseProjectCore()
    {
        return _activeHandler?.CloseAsync() ?? Task.CompletedTask;
    }

    private Task SaveProjectCore()
    {
        return _activeHandler?.ExportAsync() ?? Task.CompletedTask;
    }

    private Task ValidateProjectCore()
    {
        return _activeHandler?.ImportAsync() ?? Task.CompletedTask;
    }

    private Task ExportProjectCore()
    {
        return _activeHandler?.RefreshAsync() ?? Task.CompletedTask;
    }

    private Task CtrlHeldChangedCore(bool isCtrlHeld)
    {
        return _activeHandler?.CtrlHeldChangedAsync(isCtrlHeld) ?? Task.CompletedTask;
    }

    private Task ShiftHeldChangedCore(bool isShiftHeld)
    {
        return _activeHandler?.ShiftHeldChangedAsync(isShiftHeld) ?? Task.CompletedTask;
    }

    private Task BeginSurveyCore()
    {
        return _activeHandler?.StartAsync() ?? Task.CompletedTask;
    }

    private Task EndSurveyCore()
    {
        return _activeHandler?.StopAsync() ?? Task.CompletedTask;
    }

    private Task RefreshProjectCore()
    {
        return _activeHandler?.PauseAsync() ?? Task.CompletedTask;
    }

    private Task ResetProjectCore()
    {
        return _activeHandler?.ResumeAsync() ?? Task.CompletedTask;
    }

    private Task StartSessionCore()
    {
        return _activeHandler?.ConnectAsync() ?? Task.CompletedTask;
    }

    private Task StopSessionCore()
    {
        return _activeHandler?.DisconnectAsync() ?? Task.CompletedTask;
    }

    private Task PauseSessionCore()
    {
        return _activeHandler?.UploadAsync() ?? Task.CompletedTask;
    }

    private Task ResumeSessionCore()
    {
        return _activeHandler?.DownloadAsync() ?? Task.CompletedTask;
    }

    private Task CalibrateCore()
    {
        return _activeHandler?.ValidateAsync() ?? Task.CompletedTask;
    }

    private Task LockProjectCore()
    {
        return _activeHandler?.ResetAsync() ?? Task.CompletedTask;
    }

    private Task UnlockProjectCore()
    {
        return _activeHandler?.CommitAsync() ?? Task.CompletedTask;
    }

    private Task ArchiveProjectCore()
    {
        return _activeHandler?.RollbackAsync() ?? Task.CompletedTask;
    }

    private Task DiscardChangesCore()
    {
        return _activeHandler?.CancelAsync() ?? Task.CompletedTask;
    }

	[DebuggerAspectGeneratedCode]
	private sealed class EndSurveyBinding : AsyncMethodBinding
	{
		public static EndSurveyBinding Instance = new EndSurveyBinding();

		/// <summary>
		/// The instance arrives as object and is cast back to the controller. Any other instance
		/// type throws InvalidCastException.
		/// </summary>
		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).EndSurveyCore();
		}
	}

	/// <summary>
	/// Awaits the aspect's task once and completes the command task with its outcome. State values:
	/// -1 running, 0 suspended on the awaiter, -2 finished.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class ResumeSessionStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		/// <summary>
		/// Left empty because the state machine is a class. The builder already holds the same
		/// reference, so there is nothing to re-box or store.
		/// </summary>
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				// Any state other than 0 is a fresh entry, so the aspect is invoked exactly once
				// per command.
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAJ.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						// State 0 is recorded before the continuation is registered. The resumed
						// MoveNext then takes the else branch and does not invoke the aspect
						// again.
						State = (num = 0);
						_awaiter = awaiter;
						ResumeSessionStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					// The stored awaiter is cleared so the finished task is not kept alive by the
					// state machine.
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				// GetResult rethrows a fault or cancellation from the aspect. The catch below
				// turns it into the command task's exception.
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				// The machine is marked finished before the exception is published, so no later
				// MoveNext can re-enter it.
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// Same shape as the other state machines: it awaits the aspect once and completes the command
	/// task for Close.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class BeginSurveyStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAC.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						BeginSurveyStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class SetLiveModeBinding : AsyncMethodBinding
	{
		public static SetLiveModeBinding Instance = new SetLiveModeBinding();

		/// <summary>
		/// args is expected to be an Arguments&lt;bool&gt;, as built in ShiftHeldChanged. Any other shape
		/// throws InvalidCastException.
		/// </summary>
		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			ProjectInputController controller = (ProjectInputController)instance;
			Arguments<bool> arguments = (Arguments<bool>)args;
			return controller.ShiftHeldChangedCore(arguments.Arg0);
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class ResumeSessionBinding : AsyncMethodBinding
	{
		public static ResumeSessionBinding Instance = new ResumeSessionBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).ResumeSessionCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class PauseSessionBinding : AsyncMethodBinding
	{
		public static PauseSessionBinding Instance = new PauseSessionBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).PauseSessionCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class BeginSurveyBinding : AsyncMethodBinding
	{
		public static BeginSurveyBinding Instance = new BeginSurveyBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).BeginSurveyCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class ResetProjectBinding : AsyncMethodBinding
	{
		public static ResetProjectBinding Instance = new ResetProjectBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).ResetProjectCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class StopSessionBinding : AsyncMethodBinding
	{
		public static StopSessionBinding Instance = new StopSessionBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).StopSessionCore();
		}
	}

	/// <summary>
	/// State machine for Pause. It follows the same await-once pattern as the others.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class SaveProjectStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationX.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						SaveProjectStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for CloseProject, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class CloseProjectStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationW.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						CloseProjectStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class OpenProjectBinding : AsyncMethodBinding
	{
		public static OpenProjectBinding Instance = new OpenProjectBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).OpenProjectCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class ArchiveProjectBinding : AsyncMethodBinding
	{
		public static ArchiveProjectBinding Instance = new ArchiveProjectBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).ArchiveProjectCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class StartSessionBinding : AsyncMethodBinding
	{
		public static StartSessionBinding Instance = new StartSessionBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).StartSessionCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class SaveProjectBinding : AsyncMethodBinding
	{
		public static SaveProjectBinding Instance = new SaveProjectBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).SaveProjectCore();
		}
	}

	/// <summary>
	/// State machine for Reset, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class StartSessionStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAG.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						StartSessionStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for Refresh, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class CalibrateStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAK.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						CalibrateStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for DiscardChanges, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class DiscardChangesStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAO.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						DiscardChangesStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class DiscardChangesBinding : AsyncMethodBinding
	{
		public static DiscardChangesBinding Instance = new DiscardChangesBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).DiscardChangesCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class LockProjectBinding : AsyncMethodBinding
	{
		public static LockProjectBinding Instance = new LockProjectBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).LockProjectCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class ValidateProjectBinding : AsyncMethodBinding
	{
		public static ValidateProjectBinding Instance = new ValidateProjectBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).ValidateProjectCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class CalibrateBinding : AsyncMethodBinding
	{
		public static CalibrateBinding Instance = new CalibrateBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).CalibrateCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class UnlockProjectBinding : AsyncMethodBinding
	{
		public static UnlockProjectBinding Instance = new UnlockProjectBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).UnlockProjectCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class ExportProjectBinding : AsyncMethodBinding
	{
		public static ExportProjectBinding Instance = new ExportProjectBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).ExportProjectCore();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class SetAutoSaveBinding : AsyncMethodBinding
	{
		public static SetAutoSaveBinding Instance = new SetAutoSaveBinding();

		/// <summary>
		/// args is expected to be an Arguments&lt;bool&gt;, as built in CtrlHeldChanged. Any other shape
		/// throws InvalidCastException.
		/// </summary>
		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			ProjectInputController controller = (ProjectInputController)instance;
			Arguments<bool> arguments = (Arguments<bool>)args;
			return controller.CtrlHeldChangedCore(arguments.Arg0);
		}
	}

	/// <summary>
	/// State machine for EndSurvey, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class EndSurveyStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAD.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						EndSurveyStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for ExportProject, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class ExportProjectStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationZ.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						ExportProjectStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for Sync, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class LockProjectStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAL.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						LockProjectStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class RefreshProjectBinding : AsyncMethodBinding
	{
		public static RefreshProjectBinding Instance = new RefreshProjectBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).RefreshProjectCore();
		}
	}

	/// <summary>
	/// State machine for Save, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class ResetProjectStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAF.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						ResetProjectStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for Initialize, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class StopSessionStateMachine : IAsyncStateMachine
    {
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAH.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						StopSessionStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for ArchiveProject, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class ArchiveProjectStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAN.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						ArchiveProjectStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for Resume, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class ValidateProjectStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationY.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						ValidateProjectStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for CtrlHeldChanged. The flag reaches the handler through the interception
	/// arguments, not through a field here.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class SetAutoSaveStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAA.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						SetAutoSaveStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for Update, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class UnlockProjectStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAM.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						UnlockProjectStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for Shutdown, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class PauseSessionStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAI.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						PauseSessionStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	[DebuggerAspectGeneratedCode]
	private sealed class CloseProjectBinding : AsyncMethodBinding
	{
		public static CloseProjectBinding Instance = new CloseProjectBinding();

		public override Task InvokeAsync(ref object instance, Arguments args, object input)
		{
			return ((ProjectInputController)instance).CloseProjectCore();
		}
	}

	/// <summary>
	/// State machine for ShiftHeldChanged. The flag reaches the handler through the interception
	/// arguments, not through a field here.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class SetLiveModeStateMachine : IAsyncStateMachine
    {
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAB.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						SetLiveModeStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for RefreshProject, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class RefreshProjectStateMachine : IAsyncStateMachine
    {
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationAE.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						RefreshProjectStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}

	/// <summary>
	/// State machine for OpenProject, with the same await-once pattern.
	/// </summary>
	[DebuggerAspectGeneratedCode]
	private sealed class OpenProjectStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public object Owner;

		private long _reserved;

		public AsyncMethodInterceptionArgsImpl InterceptionArgs;

		public AsyncMethodBinding Binding;

		private TaskAwaiter _awaiter;

		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					awaiter = AspectHolderF.LocationV.OnInvokeAsync(InterceptionArgs).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = (num = 0);
						_awaiter = awaiter;
						OpenProjectStateMachine stateMachine = this;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
						return;
					}
				}
				else
				{
					awaiter = _awaiter;
					_awaiter = default(TaskAwaiter);
					State = (num = -1);
				}
				awaiter.GetResult();
				State = -2;
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}
	}
}
