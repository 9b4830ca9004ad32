/*
 * Attaches callbacks to an object's PropertyChanged event that run only when the event names one
 * chosen property, and passes any exception a callback throws to a supplied handler instead. The
 * expression overloads turn a member expression into the property name once, at subscription time.
 * The single-property overloads return a disposable that removes the exact handler they added.
 * When prosecuteOneTime is set, the handler also removes itself after its first matching
 * notification. The collection overloads subscribe to CollectionChanged and, when the owning
 * property is assigned a new collection, report that with null arguments and subscribe to the new
 * collection.
 */
namespace DorveTo.Core.Common.Toolkit.Dependency
{
    using System;
    using System.Runtime.CompilerServices;

    internal static class PropertyChangedEventCoreListener
    {
        public static IPropertyChangedEventHandlerDisposable ListenOn<TModel, TValue>(TModel observedObject, System.Linq.Expressions.Expression<Func<TModel, TValue>> observedPropertyExpression, Action changeExecute, Action<Exception> changeExecuteExceptionHandler, bool prosecuteOneTime = false) where TModel : class
        {
            // The name is resolved here, once, and each later event is compared against this
            // string.
            var propertyName = MemberNames<TModel>.GetMemberName(observedPropertyExpression);
            return ListenOnWeakType(observedObject, propertyName, changeExecute, changeExecuteExceptionHandler, prosecuteOneTime);
        }

        /// <summary>
        /// observedObject must implement INotifyPropertyChanged; otherwise the cast below throws
        /// InvalidCastException before anything is subscribed.
        /// </summary>
        public static IPropertyChangedEventHandlerDisposable ListenOnWeakType(object observedObject, string propertyName, Action changeExecute, Action<Exception> changeExecuteExceptionHandler, bool prosecuteOneTime = false)
        {
            var notifyingObject = (System.ComponentModel.INotifyPropertyChanged)observedObject;

            // Declared and set to null first so the delegate can refer to itself when it
            // unsubscribes in one-time mode.
            System.ComponentModel.PropertyChangedEventHandler changeEventHandler = null;
            changeEventHandler = delegate (object sender, System.ComponentModel.PropertyChangedEventArgs args)
            {
                // This is an exact, case-sensitive string match, so events for any other property
                // name are ignored.
                if (args.PropertyName == propertyName)
                {

                    Exception exception;
                    try
                    {
                        // If the exception handler itself throws, that exception reaches the code
                        // raising PropertyChanged and the one-time removal below does not run.
                        changeExecute();
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        // ReSharper disable once AccessToModifiedClosure
                        changeExecuteExceptionHandler(exception);
                    }

                    // The handler is removed after the callback, including a callback whose
                    // exception was handled, so a one-time listener fires for only one matching
                    // notification.
                    if (prosecuteOneTime)
                    {
                        // No, changeEventHandler normally shouldn't be null
                        // ReSharper disable once AccessToModifiedClosure
                        if (changeEventHandler != null)
                        {
                            notifyingObject.PropertyChanged -= changeEventHandler;
                        }
                    }
                }
            };
            notifyingObject.PropertyChanged += changeEventHandler;

            // After a one-time handler has removed itself, Dispose still emits its disposed
            // notification; removing a delegate that is no longer attached does nothing.
            return new PropertyChangedEventHandlerDisposable(notifyingObject, changeEventHandler);
        }

        /// <summary>
        /// Like the Action overload, but the callback receives the property's current value.
        /// </summary>
        public static IPropertyChangedEventHandlerDisposable ListenOn<TModel, TValue>(TModel observedObject, System.Linq.Expressions.Expression<Func<TModel, TValue>> observedPropertyExpression, Action<TValue> changeExecute, Action<Exception> changeExecuteExceptionHandler, bool prosecuteOneTime = false) where TModel : class
        {
            var notifyingObject = (System.ComponentModel.INotifyPropertyChanged)observedObject;
            var propertyName = MemberNames<TModel>.GetMemberName(observedPropertyExpression);
            // The expression is compiled once per subscription and not again for each event.
            var propertyGetter = observedPropertyExpression.Compile();

            System.ComponentModel.PropertyChangedEventHandler changeEventHandler = null;
            changeEventHandler = (object sender, System.ComponentModel.PropertyChangedEventArgs args) =>
            {
                if (args.PropertyName == propertyName)
                {

                    Exception exception;
                    try
                    {
                        // The value is read from sender, not from observedObject; if sender is not
                        // a TModel the cast fails inside the try and goes to the exception
                        // handler.
                        changeExecute(propertyGetter((TModel)sender));
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        // ReSharper disable once AccessToModifiedClosure
                        changeExecuteExceptionHandler(exception);
                    }

                    if (prosecuteOneTime)
                    {
                        // No, changeEventHandler normally shouldn't be null
                        // ReSharper disable once AccessToModifiedClosure
                        if (changeEventHandler != null)
                        {
                            notifyingObject.PropertyChanged -= changeEventHandler;
                        }
                    }
                }
            };
            notifyingObject.PropertyChanged += changeEventHandler;

            return new PropertyChangedEventHandlerDisposable(notifyingObject, changeEventHandler);
        }

        /// <summary>
        /// The caller keeps the delegate, because StopListeningOn removes only that same instance.
        /// </summary>
        public static void StartListeningOn<TModel>(TModel observedObject, System.ComponentModel.PropertyChangedEventHandler changeEventHandler) where TModel : class
        {
            var notifyingObject = (System.ComponentModel.INotifyPropertyChanged)observedObject;
            notifyingObject.PropertyChanged += changeEventHandler;
        }

        public static void StopListeningOn<TModel>(TModel observedObject, System.ComponentModel.PropertyChangedEventHandler changeEventHandlerToRemove) where TModel : class
        {
            var notifyingObject = (System.ComponentModel.INotifyPropertyChanged)observedObject;
            notifyingObject.PropertyChanged -= changeEventHandlerToRemove;
        }


        /// <summary>
        /// Nothing is returned, so the caller has no handle for removing this subscription.
        /// </summary>
        public static void ListenOnCollection<TValue>(System.Collections.ObjectModel.ObservableCollection<TValue> watchedCollection, Action<object, System.Collections.Specialized.NotifyCollectionChangedEventArgs> changeExecute, Action<Exception> changeExecuteExceptionHandler)
        {
            Action<object, System.Collections.Specialized.NotifyCollectionChangedEventArgs> changeExecuteWithExceptionHandling = delegate (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
            {
                try
                {
                    changeExecute(sender, args);
                }
                catch (Exception ex)
                {
                    var exception = ex;
                    changeExecuteExceptionHandler(exception);
                }
            };

            // Subscribes a new lambda that forwards to the wrapper, so exceptions from
            // changeExecute go to changeExecuteExceptionHandler.
            watchedCollection.CollectionChanged += (sender, args) => changeExecuteWithExceptionHandling(sender, args);
        }

        /// <summary>
        /// Watches both the collection's item changes and the property that holds the collection.
        /// </summary>
        public static void ListenOnCollection<TModel, TValue>(TModel watchedObject, System.Linq.Expressions.Expression<Func<TModel, System.Collections.ObjectModel.ObservableCollection<TValue>>> watchedPropertyExpression, Action<object, System.Collections.Specialized.NotifyCollectionChangedEventArgs> changeExecute, Action<Exception> changeExecuteExceptionHandler) where TModel : class
        {
            var watchedCollectionGetter = watchedPropertyExpression.Compile();
            // Only the collection present at call time is subscribed here; later replacements are
            // handled by the listener below.
            ListenOnCollection(watchedCollectionGetter.Invoke(watchedObject), changeExecute, changeExecuteExceptionHandler);
            // This is a repeating listener, not one-time, so every new assignment to the property
            // reaches the replacement logic.
            ListenOn(watchedObject, watchedPropertyExpression, () => ChangeExecuteForCollectionReplacement(watchedObject, watchedCollectionGetter, changeExecute, changeExecuteExceptionHandler), changeExecuteExceptionHandler);
        }

        private static void ChangeExecuteForCollectionReplacement<TModel, TValue>(TModel watchedModel, Func<TModel, System.Collections.ObjectModel.ObservableCollection<TValue>> watchedCollectionGetter, Action<object, System.Collections.Specialized.NotifyCollectionChangedEventArgs> changeExecute, Action<Exception> changeExecuteExceptionHandler)
        {
            // Null sender and null args tell changeExecute that the whole collection was replaced,
            // so changeExecute must accept nulls. Example: assigning a new collection to the
            // property calls changeExecute(null, null), then subscribes to the new collection.
            changeExecute(null, null);
            // This runs inside the try block of the property listener, so an exception here,
            // including a null collection, goes to changeExecuteExceptionHandler.
            ListenOnCollection(watchedCollectionGetter(watchedModel), changeExecute, changeExecuteExceptionHandler);
        }
    }
}
