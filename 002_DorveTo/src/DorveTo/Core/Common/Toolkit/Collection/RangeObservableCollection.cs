/*
 * Lets a batch of changes to an ObservableCollection notify listeners once instead of once per
 * item. A CriticalSectionFlag, created open, gates OnCollectionChanged: while it is closed,
 * collection-changed events are dropped. NotifyChangeOnlyAtEndOfScope returns a disposable built
 * from two lambdas, one that closes the flag and one that reopens it and raises a single Reset.
 * AddRange and ClearAndAddRange wrap their Add and Clear calls in that scope.
 */
namespace DorveTo.Core.Common.Toolkit.Collection
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using DorveTo.Core.Data.Base.Disposables.Disposable;
    /// <summary>
    /// The range observable collection.
    /// </summary>
    /// <typeparam name="T">
    /// generic type T.
    /// </typeparam>
    internal class RangeObservableCollection<T> : ObservableCollection<T>
    {
        #region Private Members

        /// <summary>
        /// Shared gate between the scope lambdas and the OnCollectionChanged override. It starts
        /// open so that single Add or Remove calls outside a scope notify as usual.
        /// </summary>
        private readonly CriticalSectionFlag _allowNotificationLight = new CriticalSectionFlag(true);
        #endregion

        #region Constructors
        public RangeObservableCollection()
            : base()
        {
        }

        public RangeObservableCollection(IEnumerable<T> list)
            : base(list)
        {
        }
        #endregion

        #region Public Methods and Operators
        public void AddRange(IEnumerable<T> list)
        {
            // The argument is checked before the scope is created, so a null list throws without
            // touching the flag.
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            using (NotifyChangeOnlyAtEndOfScope())
            {
                foreach (T x in list)
                {
                    Add(x);
                }
            }
        }

        public void ClearAndAddRange(IEnumerable<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            using (NotifyChangeOnlyAtEndOfScope())
            {
                // Clear runs inside the scope, so its own Reset is dropped along with the per-item
                // Add events.
                Clear();
                foreach (T x in list)
                {
                    Add(x);
                }
            }
        }

        /// <summary>
        /// The notify change only at end of scope.
        /// </summary>
        /// <returns>
        /// dispose-able mechanism
        /// </returns>
        public IDisposable NotifyChangeOnlyAtEndOfScope()
        {
            return ActionScope2.Create(() => this._allowNotificationLight.Close(), () =>
                {
                    // The flag must be opened before the Reset is raised, because that Reset goes
                    // through the override below and would be dropped while the flag is closed.
                    this._allowNotificationLight.Open();
                    this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                });
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// The on collection changed.
        /// </summary>
        /// <param name="e">
        /// collection changed event args.
        /// </param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Only CollectionChanged is gated here; the PropertyChanged notifications that
            // ObservableCollection raises for Count and the indexer use a separate path and are
            // not suppressed.
            if (this._allowNotificationLight.IsOpen())
            {
                base.OnCollectionChanged(e);
            }
        }
        #endregion
    }
}
