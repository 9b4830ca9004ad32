using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DorveTo.Core.Common.Toolkit.Dependency;

public static class PropertyChangeBinder {
    /// <summary>
    /// Holding each listener here keeps it reachable until it reports disposal; the set has no
    /// lock, so tracking assumes one thread at a time.
    /// </summary>
    private static readonly HashSet<IPropertyChangedEventHandlerDisposable> activeListeners = new HashSet<IPropertyChangedEventHandlerDisposable>();
    /// <summary>
    /// Errors from listeners are rethrown on the UI dispatcher, wrapped with the original as inner
    /// exception, so they surface there rather than on the raising thread.
    /// </summary>
    private static readonly Action<Exception> exceptionHandler = error =>
        Application.Current.Dispatcher.BeginInvoke(new Action(() => throw new Exception(StringResolver.ResolveString(-1973135716), error)));

    public static IDisposable Listen<TModel, TValue>(TModel model, Expression<Func<TModel, TValue>> property, Action callback, bool callImmediately) where TModel : class {
        IPropertyChangedEventHandlerDisposable listener = PropertyChangedEventCoreListener.ListenOn<TModel, TValue>(model, property, callback, exceptionHandler, callImmediately);
        Track(listener);
        return listener;
    }

    public static IDisposable ListenWeak(object model, string propertyName, Action callback, bool callImmediately) {
        IPropertyChangedEventHandlerDisposable listener = PropertyChangedEventCoreListener.ListenOnWeakType(model, propertyName, callback, exceptionHandler, callImmediately);
        Track(listener);
        return listener;
    }

    public static IDisposable Listen<TModel, TValue>(TModel model, Expression<Func<TModel, TValue>> property, Action<TValue> callback, bool callImmediately) where TModel : class {
        IPropertyChangedEventHandlerDisposable listener = PropertyChangedEventCoreListener.ListenOn<TModel, TValue>(model, property, callback, exceptionHandler, callImmediately);
        Track(listener);
        return listener;
    }

    /// <summary>
    /// Collection listeners are not tracked, and nothing is returned to end them.
    /// </summary>
    public static void ListenCollection<TModel, TValue>(TModel model, Expression<Func<TModel, ObservableCollection<TValue>>> property, Action<object, NotifyCollectionChangedEventArgs> callback) where TModel : class {
        PropertyChangedEventCoreListener.ListenOnCollection<TModel, TValue>(model, property, callback, exceptionHandler);
    }

    public static void ListenCollection<TValue>(ObservableCollection<TValue> collection, Action<object, NotifyCollectionChangedEventArgs> callback) {
        PropertyChangedEventCoreListener.ListenOnCollection<TValue>(collection, callback, exceptionHandler);
    }

    /// <summary>
    /// The listener stays in the set until its disposed observable fires, which also removes this
    /// subscription.
    /// </summary>
    private static void Track(IPropertyChangedEventHandlerDisposable listener) {
        activeListeners.Add(listener);
        IDisposable subscription = null;
        subscription = listener.OnDisposedObservable.Subscribe(disposed => {
            activeListeners.Remove(listener);
            // The callback can run before Subscribe returns, while subscription is still null;
            // then it is not disposed here.
            if (subscription != null) {
                subscription.Dispose();
            }
        });
    }

    /// <summary>
    /// The target must implement INotifyPropertyChanged or the cast throws before any subscription.
    /// </summary>
    public static IObservable<TProperty> ObserveProperty<T, TProperty>(T target, Expression<Func<T, TProperty>> selector) where T : class {
        INotifyPropertyChanged notifier = (INotifyPropertyChanged)target;
        // The name lookup and compile run per subscriber, and the event handler is removed when
        // that subscriber disposes.
        return Observable.Create<TProperty>(observer => {
            string propertyName = MemberNames<T>.GetMemberName<TProperty>(selector);
            Func<T, TProperty> getter = selector.Compile();
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    handler => handler.Invoke,
                    handler => notifier.PropertyChanged += handler,
                    handler => notifier.PropertyChanged -= handler)
                .Where(pattern => pattern.EventArgs.PropertyName == propertyName)
                .Select(pattern => getter(target))
                .Subscribe(observer);
        });
    }
}
