/*
 * Holds one PropertyChanged subscription and removes it on Dispose, then pushes a value to
 * OnDisposedObservable to tell observers the subscription has ended. Clearing the stored handler
 * makes any later Dispose call do nothing.
 */
namespace DorveTo.Core.Common.Toolkit.Dependency
{
    using System;
    using System.ComponentModel;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using DorveTo.Core.Common.Toolkit.Observable;

    internal class PropertyChangedEventHandlerDisposable : IPropertyChangedEventHandlerDisposable
    {
        /// <summary>
        /// A plain Subject keeps no past values, so code that subscribes after Dispose has run
        /// receives nothing.
        /// </summary>
        private readonly ISubject<ObservableBoolean> _onDisposedEmitter = new Subject<ObservableBoolean>();
        private readonly INotifyPropertyChanged _notifyingObject;
        private PropertyChangedEventHandler _propertyChangedEventHandler;

        public PropertyChangedEventHandlerDisposable(INotifyPropertyChanged notifyingObject, PropertyChangedEventHandler propertyChangedEventHandler)
        {
            _notifyingObject = notifyingObject;
            _propertyChangedEventHandler = propertyChangedEventHandler;
        }

        /// <summary>
        /// AsObservable hides the subject, so consumers can observe it but cannot push values into
        /// it.
        /// </summary>
        public IObservable<ObservableBoolean> OnDisposedObservable => _onDisposedEmitter.AsObservable();

        public void Dispose()
        {
            // The null check means the handler is removed only once and the disposed notification
            // is sent only once.
            if (_propertyChangedEventHandler != null)
            {
                _notifyingObject.PropertyChanged -= _propertyChangedEventHandler;
                _propertyChangedEventHandler = null; // Prevents second Dispose from removing the event handlers twice.
                _onDisposedEmitter.OnNext(ObservableBoolean.Default);
            }
        }
    }
}
