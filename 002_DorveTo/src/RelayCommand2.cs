using System;
using System.Collections.Generic;
using System.Windows.Input;
using DorveTo.Core.Common.Toolkit.Dependency;

/// <summary>
/// RelayCommand's counterpart that hands the WPF command parameter on to its delegates, typed.
/// </summary>
public sealed class RelayCommand2<T> : ICommand
{
    private readonly Action<T> _executeMethod;

    private readonly Func<T, bool> _canExecuteMethod;

    private List<WeakReference> _canExecuteChangedHandlers;

    private readonly ICollection<IPropertyChangedEventHandlerDisposable> _idsForDispose =
        new HashSet<IPropertyChangedEventHandlerDisposable>();

    public RelayCommand2(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
    {
        _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        _canExecuteMethod = canExecuteMethod;
    }

    public event EventHandler CanExecuteChanged
    {
        add
        {
            CommandManager.RequerySuggested += value;
            CanExecuteChangedEventManager.AddHandler(ref _canExecuteChangedHandlers, value, 2);
        }

        remove
        {
            CommandManager.RequerySuggested -= value;
            CanExecuteChangedEventManager.RemoveHandler(_canExecuteChangedHandlers, value);
        }
    }

    internal ICollection<IPropertyChangedEventHandlerDisposable> GetPropertyHandlers() => _idsForDispose;

    public bool CanExecute(object parameter) => _canExecuteMethod == null || _canExecuteMethod(Cast(parameter));

    public void Execute(object parameter) => _executeMethod(Cast(parameter));

    public void Refresh() => CanExecuteChangedEventManager.HandleWeakEvent(this, _canExecuteChangedHandlers);

    private static T Cast(object parameter) => parameter == null ? default(T) : (T)parameter;
}
