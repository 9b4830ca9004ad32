/*
 * Extension methods that make a command refresh whenever a model property, chosen by an
 * expression, changes. Each overload registers a listener through PropertyChangedEventCoreListener
 * and adds the returned disposable to the command's handler list. It then returns the same command
 * so calls can be chained.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Threading;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Toolkit;
using DorveTo.Core.Common.Toolkit.Dependency;

public static class PropertyBindingExtensions
{
    public static RelayCommand BindProperty<TModel, TProp>(this RelayCommand command, TModel model, Expression<Func<TModel, TProp>> propertyAccessor, Dispatcher dispatcher) where TModel : class
    {
        // With a dispatcher, Refresh is passed to InvokeOnDispatcher. With null, Refresh runs on
        // whichever thread raised the change.
        Action aggregator = () =>
        {
            if (dispatcher != null)
            {
                DispatcherExtensions.InvokeOnDispatcher(dispatcher, new Action(command.Refresh));
            }
            else
            {
                command.Refresh();
            }
        };
        Action<Exception> exceptionCallback = delegate(Exception exception)
        {
        };
        IPropertyChangedEventHandlerDisposable item = PropertyChangedEventCoreListener.ListenOn<TModel, TProp>(model, propertyAccessor, aggregator, exceptionCallback, false);
        // Storing the handle in the command's list keeps the subscription reachable from the
        // command.
        command.GetPropertyHandlers().Add(item);
        return command;
    }

    public static RelayCommand BindProperty<TModel, TProp>(this RelayCommand command, TModel model, Expression<Func<TModel, TProp>> propertyAccessor) where TModel : class
    {
        // Reads Application.Current.Dispatcher, so this throws if there is no current WPF
        // Application.
        RelayCommand result = command.BindProperty(model, propertyAccessor, Application.Current.Dispatcher);
        return result;
    }

    /// <summary>
    /// Same binding as the first overload, for the generic RelayCommand2 type.
    /// </summary>
    public static RelayCommand2<T> BindProperty<T, TModel, TProp>(this RelayCommand2<T> command, TModel model, Expression<Func<TModel, TProp>> propertyAccessor, Dispatcher dispatcher) where TModel : class
    {
        Action aggregator = () =>
        {
            if (dispatcher != null)
            {
                DispatcherExtensions.InvokeOnDispatcher(dispatcher, new Action(command.Refresh));
            }
            else
            {
                command.Refresh();
            }
        };
        Action<Exception> exceptionCallback = delegate(Exception exception)
        {
        };
        IPropertyChangedEventHandlerDisposable item = PropertyChangedEventCoreListener.ListenOn<TModel, TProp>(model, propertyAccessor, aggregator, exceptionCallback, false);
        command.GetPropertyHandlers().Add(item);
        return command;
    }
}
