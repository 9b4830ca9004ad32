namespace DorveTo.Core.Common.Toolkit.Observable
{
    using System;
    using System.Reactive.Concurrency;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    internal static class ObservableExtensions
    {
        /// <summary>
        /// While only one source has produced a value, each of its values goes out through that
        /// side's selector; once both have, every new value is combined with the other side's
        /// latest. Completes when both sources have completed.
        /// </summary>
        public static IObservable<TResult> MergeOrCombineLatest<TLeft, TRight, TResult>(
            this IObservable<TLeft> left,
            IObservable<TRight> right,
            Func<TLeft, TResult> leftOnly,
            Func<TRight, TResult> rightOnly,
            Func<TLeft, TRight, TResult> both)
        {
            return Observable.Create<TResult>(observer =>
            {
                var gate = new object();
                bool hasLeft = false, hasRight = false;
                int completed = 0;
                TLeft lastLeft = default(TLeft);
                TRight lastRight = default(TRight);

                void Complete()
                {
                    if (++completed == 2)
                    {
                        observer.OnCompleted();
                    }
                }

                IDisposable leftSubscription = left.Synchronize(gate).Subscribe(
                    x =>
                    {
                        lastLeft = x;
                        hasLeft = true;
                        observer.OnNext(hasRight ? both(x, lastRight) : leftOnly(x));
                    },
                    observer.OnError,
                    Complete);
                IDisposable rightSubscription = right.Synchronize(gate).Subscribe(
                    y =>
                    {
                        lastRight = y;
                        hasRight = true;
                        observer.OnNext(hasLeft ? both(lastLeft, y) : rightOnly(y));
                    },
                    observer.OnError,
                    Complete);
                return new CompositeDisposable(leftSubscription, rightSubscription);
            });
        }

        /// <summary>
        /// Runs the asynchronous handler for each value on the scheduler, one value after another:
        /// a value waits until the handler's task for the one before it has finished.
        /// </summary>
        public static IDisposable SubscribeAsync<T>(this IObservable<T> source, Func<T, Task> onNext, IScheduler scheduler)
        {
            return source.ObserveOn(scheduler)
                         .Select(value => Observable.FromAsync(() => onNext(value), scheduler))
                         .Concat()
                         .Subscribe();
        }
    }
}
