/*
 * Observable collection that also raises CollectionChanged when a contained item raises
 * PropertyChanged, reporting it as a Replace of that item with itself at its index. It subscribes
 * to items as they are added and unsubscribes as they are removed, by listening to its own
 * CollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DorveTo.Core.Common.Toolkit.Collection
{
    internal sealed partial class DeepObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Follows the property changes of every item that comes in, and stops following those
        /// that leave.
        /// </summary>
        public DeepObservableCollection()
        {
            CollectionChanged += HandleDeepObservableCollectionCollectionChanged;
        }

        /// <summary>
        /// Adds the items one by one so that each raises CollectionChanged and gets subscribed.
        /// Items must implement INotifyPropertyChanged, or the cast in the handler throws.
        /// </summary>
        public DeepObservableCollection(IEnumerable<T> items) : this()
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }


        private void HandleDeepObservableCollectionCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (System.ComponentModel.INotifyPropertyChanged item in e.OldItems)
                {
                    item.PropertyChanged -= HandleItemPropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (System.ComponentModel.INotifyPropertyChanged item in e.NewItems)
                {
                    item.PropertyChanged += HandleItemPropertyChanged;
                }
            }
        }


        /// <summary>
        /// The Replace event runs through the collection's own handler, which detaches and
        /// reattaches this same item, so the subscription count is unchanged. IndexOf reports the
        /// first position of the item.
        /// </summary>
        private void HandleItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Replace, sender, sender, IndexOf((T)sender));
            OnCollectionChanged(args);
        }
    }
}
