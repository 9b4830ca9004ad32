/*
 * Turns keyboard input from the main view and the 3D viewport into calls on a task command set and
 * into runs of bound commands and actions. Key-down events that are accepted are queued onto the
 * WPF dispatcher, and each handler's task runs while a shared flag is closed, so key-downs from
 * the main view are dropped until that task finishes. Ctrl and Shift held states are sent to the
 * command set whenever they change. Eight Ctrl+letter streams are built in the constructor and
 * only do anything once the matching Bind method subscribes a command or action to them.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.WPF.View.Ribbon;
using DorveTo.Core.WPF.View.View.Viewport3D;

internal sealed class ShortcutBindings : ICommandBinder
{
    /// <summary>
    /// Every task started from a key handler is obtained from this command set.
    /// </summary>
    readonly ITaskCommandSet _ke;
    readonly IObservable<ObservableBoolean> _ctrlN;
    readonly IObservable<ObservableBoolean> _ctrlO;
    readonly IObservable<ObservableBoolean> _ctrlS;
    readonly IObservable<ObservableBoolean> _ctrlX;
    readonly IObservable<ObservableBoolean> _ctrlC;
    readonly IObservable<ObservableBoolean> _ctrlV;
    readonly IObservable<ObservableBoolean> _ctrlY;
    readonly IObservable<ObservableBoolean> _ctrlZ;

    /// <summary>
    /// The flag is closed for as long as each dispatched key handler runs, and it is read when
    /// deciding whether to accept main-view key-downs.
    /// </summary>
    readonly CriticalSectionFlag _asyncLock = new CriticalSectionFlag(true);

    public ShortcutBindings(IMainView mainView, ITaskCommandSet mainKE, IViewPort3DInputObservables vpKE)
    {
        _ke = mainKE;
        // Key-downs from a TextBox, or that arrive while the flag is closed, never reach the
        // handlers.
        mainView.KeyDownEventSource.Where(AcceptsKeyDown)
                                   .Subscribe(
                                       new Action<KeyEventArgs>(
                                           OnKeyDownEvent
                                       )
                                   );

        // Viewport key-downs are limited to the four arrow keys and are not checked against the
        // flag; Up and Down get past this filter but finish at once in OnKeyDown(Key).
        vpKE.KeyDownObservable
            .Where(static (key) => key == Key.Left || key == Key.Right || key == Key.Up || key == Key.Down)
            .Subscribe(
                new Action<Key>(
                        OnKeyDownEvent
                    )
            );

        // Every key-down or key-up in the main view reads the live Ctrl state, and only changes
        // are passed on. For example, pressing Ctrl, then A, then releasing both reports true and
        // then false; the event for A repeats true and is dropped. StartWith sends false first so
        // that the subscriber starts with a known value.
        mainView.KeyDownEventSource.Merge(mainView.KeyUpEventSource)
                .Select(static (@in) => Ctrl())
                .DistinctUntilChanged()
                .StartWith(false)
                .Do(static (a) => {})
                .SubscribeAsync(mainKE.CtrlHeldChanged, DispatcherScheduler.Current);
        // Same pattern as the Ctrl stream, reporting the Shift-held state.
        mainView.KeyDownEventSource.Merge(mainView.KeyUpEventSource)
                .Select(static (@in) => Shift())
                .DistinctUntilChanged()
                .StartWith(false)
                .SubscribeAsync(mainKE.ShiftHeldChanged, DispatcherScheduler.Current);

        // These streams read the main view's key-downs directly, so they still fire when the focus
        // is in a TextBox or while the flag is closed. They are cold, so each Bind call creates
        // its own subscription.
        _ctrlN = mainView.KeyDownEventSource.Where(static (a) => a.Key == Key.N)
                                            .Where(static (key) => Ctrl())
                                            .Select(static (key) => ObservableBoolean.Default);
        _ctrlO = mainView.KeyDownEventSource.Where(static (a) => a.Key == Key.O)
                                            .Where(static (key) => Ctrl())
                                            .Select(static (key) => ObservableBoolean.Default);
        _ctrlS = mainView.KeyDownEventSource.Where(static (a) => a.Key == Key.S)
                                            .Where(static (key) => Ctrl())
                                            .Select(static (key) => ObservableBoolean.Default);
        _ctrlX = mainView.KeyDownEventSource.Where(static (a) => a.Key == Key.X)
                                            .Where(static (key) => Ctrl())
                                            .Select(static (key) => ObservableBoolean.Default);
        _ctrlC = mainView.KeyDownEventSource.Where(static (a) => a.Key == Key.C)
                                            .Where(static (key) => Ctrl())
                                            .Select(static (key) => ObservableBoolean.Default);
        _ctrlV = mainView.KeyDownEventSource.Where(static (a) => a.Key == Key.V)
                                            .Where(static (key) => Ctrl())
                                            .Select(static (key) => ObservableBoolean.Default);
        _ctrlY = mainView.KeyDownEventSource.Where(static (a) => a.Key == Key.Y)
                                            .Where(static (key) => Ctrl())
                                            .Select(static (key) => ObservableBoolean.Default);
        _ctrlZ = mainView.KeyDownEventSource.Where(static (a) => a.Key == Key.Z)
                                            .Where(static (key) => Ctrl())
                                            .Select(static (key) => ObservableBoolean.Default);
    }

    /// <summary>
    /// If a Bind method is called twice, its target runs twice for each key press; the
    /// subscriptions are never disposed.
    /// </summary>
    void ICommandBinder.BindRefreshAction(Action action) => _ctrlN.Subscribe((value) => action());

    void ICommandBinder.BindOpenCommand(ICommand command) => _ctrlO.Subscribe((value) => ExecuteCommand(command));

    void ICommandBinder.BindSaveCommand(ICommand command) => _ctrlS.Subscribe((value) => ExecuteCommand(command));

    void ICommandBinder.BindDeleteCommand(ICommand command) => _ctrlX.Subscribe((value) => ExecuteCommand(command));

    void ICommandBinder.BindCutCommand(ICommand command) => _ctrlC.Subscribe((value) => ExecuteCommand(command));

    void ICommandBinder.BindCopyCommand(ICommand command) => _ctrlV.Subscribe((value) => ExecuteCommand(command));

    void ICommandBinder.BindPasteCommand(ICommand command) => _ctrlY.Subscribe((value) => ExecuteCommand(command));

    void ICommandBinder.BindUndoCommand(ICommand command) => _ctrlZ.Subscribe((value) => ExecuteCommand(command));

    static bool Shift() => (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

    /// <summary>
    /// The state is taken from Keyboard.Modifiers when the call runs, not from the event.
    /// </summary>
    static bool Ctrl() => (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

    /// <summary>
    /// Returns true when Control is not held.
    /// </summary>
    static bool Alt() => (Keyboard.Modifiers & ModifierKeys.Control) == 0;

    /// <summary>
    /// Passes null as the parameter. A command whose CanExecute is false is skipped silently, and
    /// so is an authorization refusal; any other exception goes back into the subscribing stream.
    /// </summary>
    static void ExecuteCommand(ICommand a)
    {
        try
        {
            if (a.CanExecute(null))
            {
                a.Execute(null);
            }
        }
        catch (MethodNotAuthorizedException)
        {
        }
    }

    /// <summary>
    /// Only Left and Right start work. Every other key gives a task that has already completed, so
    /// the flag is released straight away.
    /// </summary>
    Task OnKeyDown(Key a) =>
        a switch
        {
            Key.Left  => _ke.ArchiveProject(),
              Key.Right => _ke.DiscardChanges(),
              _         => Task.CompletedTask
        };

    Task OnKeyDown(KeyEventArgs a)
    {
        // The catch covers only exceptions thrown while the task is being obtained. Faults inside
        // a returned task are seen by the awaiting caller instead.
        try
        {
            // This branch runs only when Control is not held, so it never overlaps with the Ctrl
            // branch below.
            if (Alt())
            {
                switch (a.Key)
                {
                    case Key.Escape:
                        return _ke.OpenProject();
                    case Key.Delete:
                        return _ke.CloseProject();
                    case Key.Back:
                        return _ke.Pause();
                    case Key.Space:
                        return _ke.Close();
                    case Key.A:
                        return _ke.EndSurvey();
                    case Key.B:
                        return _ke.RefreshProject();
                    case Key.F:
                        return _ke.Save();
                    case Key.G:
                        return _ke.Reset();
                    case Key.I:
                        return _ke.Initialize();
                    case Key.O:
                        return _ke.Shutdown();
                    case Key.R:
                        return _ke.Validate();
                    case Key.X:
                        return _ke.Refresh();
                    case Key.Z:
                        return _ke.Sync();
                }
            }

            // Keys that have no case here fall through to the completed task.
            if (Ctrl())
            {
                switch (a.Key)
                {
                    case Key.Back:
                        return _ke.Resume();
                    case Key.A:
                        return _ke.ExportProject();
                    case Key.E:
                        return _ke.Update();
                }
            }
        }
        catch (MethodNotAuthorizedException)
        {
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Returning false here keeps the event from being dispatched at all, so no flag scope is
    /// opened for it.
    /// </summary>
    bool AcceptsKeyDown(KeyEventArgs a)
    {
        if (a.OriginalSource is TextBox)
        {
            return false;
        }

        return _asyncLock.IsOpen();
    }

    /// <summary>
    /// If there is no dispatcher, nothing runs. Otherwise the handler is queued, and the using
    /// scope reopens the flag once the awaited task ends, even if it faults.
    /// </summary>
    void OnKeyDownEvent(KeyEventArgs a) =>
        Application.Current.Dispatcher?.InvokeAsync(
            async () =>
            {
                using (_asyncLock.CloseScope())
                {
                    await OnKeyDown(a);
                }
            }
        );

    /// <summary>
    /// Same dispatch and flag scope as the main-view handler, but for arrow keys from the viewport.
    /// </summary>
    void OnKeyDownEvent(Key a) =>
        Application.Current.Dispatcher?.InvokeAsync(
            async () =>
            {
                using (_asyncLock.CloseScope())
                {
                    await OnKeyDown(a);
                }
            }
        );
}
