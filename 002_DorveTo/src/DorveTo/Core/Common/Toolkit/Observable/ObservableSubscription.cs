/*
 * Lets a callback be attached to an observable and detached again through IObservableSubscription.
 * Subscribe stores the handle from attaching, and Dispose releases and clears it, so Subscribe can
 * attach again afterwards.
 */
using System;

namespace DorveTo.Core.Common.Toolkit.Observable
{
    internal class ObservableSubscription<T> : IObservableSubscription
    {
        private readonly IObservable<T> _observable;
        private readonly Action<T> _onNext;
        private IDisposable? _observableDisposable;

        public ObservableSubscription(IObservable<T> observable, Action<T> onNext)
        {
            this._observable = observable;
            this._onNext = onNext;
        }

        void IObservableSubscription.Subscribe()
        {
            // While the handle is held, a repeated Subscribe is ignored, so onNext is never
            // registered twice.
            if (_observableDisposable == null)
            {
                _observableDisposable = Subscribe(_observable, _onNext);
            }
        }

        void IObservableSubscription.Dispose()
        {
            _observableDisposable?.Dispose();
            _observableDisposable = null;
        }

        private static IDisposable Subscribe(IObservable<T> observable, Action<T> onNext)
        {
            return observable.Subscribe(onNext);
        }
    }
}
