/*
 * Implements a WPF ICommand around an execute action and an optional can-execute function.
 * CanExecuteChanged subscribers go into a weak-reference list kept by
 * CanExecuteChangedEventManager. Unless automatic requery is disabled, they are also attached to
 * CommandManager.RequerySuggested, so WPF asks CanExecute again on its own triggers. Refresh
 * raises the event to the weak list directly. The ICommand members ignore their parameter and
 * forward to EvaluateCanExecute and RunExecute.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DorveTo.Core.Common.Toolkit.Dependency;

public sealed class RelayCommand : ICommand
{
    private readonly Action _executeMethod;

    private readonly Func<bool> _canExecuteMethod;

    /// <summary>
    /// When true, handlers are not hooked to RequerySuggested. SetAlwaysEnabled hands the existing
    /// handler list to the event manager whenever this flips.
    /// </summary>
    private bool _isAutomaticRequeryDisabled;

    private List<WeakReference> _canExecuteChangedHandlers;

    private ICollection<IPropertyChangedEventHandlerDisposable> _idsForDispose =
        new HashSet<IPropertyChangedEventHandlerDisposable>();

    /// <summary>
    /// A null execute action throws here, so _executeMethod is never null afterwards.
    /// </summary>
    public RelayCommand(Action executeMethod, Func<bool> canExecuteMethod = null, bool isAutomaticRequeryDisabled = false)
    {
        if (executeMethod == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973135792));
        }

        _executeMethod = executeMethod;
        _canExecuteMethod = canExecuteMethod;
        _isAutomaticRequeryDisabled = isAutomaticRequeryDisabled;

        Refresh();
    }

    public event EventHandler CanExecuteChanged
    {
        add
        {
            if (!_isAutomaticRequeryDisabled)
            {
                System.Windows.Input.CommandManager.RequerySuggested += value;
            }

            // The list is passed by ref so the manager can assign it, for example on the first
            // subscription.
            CanExecuteChangedEventManager.AddHandler(ref _canExecuteChangedHandlers, value, 2);
        }

        remove
        {
            if (!_isAutomaticRequeryDisabled)
            {
                System.Windows.Input.CommandManager.RequerySuggested -= value;
            }

            CanExecuteChangedEventManager.RemoveHandler(_canExecuteChangedHandlers, value);
        }
    }

    public bool GetAlwaysEnabled()
    {
        return _isAutomaticRequeryDisabled;
    }

    public void SetAlwaysEnabled(bool value)
    {
        // Does nothing when the flag already matches, so handlers are not added or removed twice.
        if (_isAutomaticRequeryDisabled == value)
        {
            return;
        }

        if (value)
        {
            CanExecuteChangedEventManager.RemoveAllHandlers(_canExecuteChangedHandlers);
        }
        else
        {
            CanExecuteChangedEventManager.AddAllHandlers(_canExecuteChangedHandlers);
        }

        _isAutomaticRequeryDisabled = value;
    }

    internal ICollection<IPropertyChangedEventHandlerDisposable> GetPropertyHandlers()
    {
        return _idsForDispose;
    }

    internal void SetPropertyHandlers(ICollection<IPropertyChangedEventHandlerDisposable> value)
    {
        _idsForDispose = value;
    }

    public bool EvaluateCanExecute()
    {
        // Without a can-execute function the command is always executable.
        if (_canExecuteMethod == null)
        {
            return true;
        }

        return _canExecuteMethod();
    }

    public void RunExecute()
    {
        var action = _executeMethod;
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// The command parameter is ignored here and in Execute.
    /// </summary>
    bool System.Windows.Input.ICommand.CanExecute(object parameter)
    {
        return EvaluateCanExecute();
    }

    void System.Windows.Input.ICommand.Execute(object parameter)
    {
        RunExecute();
    }

    public void Refresh()
    {
        RaiseCanExecuteChanged();
    }

    protected void RaiseCanExecuteChanged()
    {
        CanExecuteChangedEventManager.HandleWeakEvent(this, _canExecuteChangedHandlers);
    }
}
