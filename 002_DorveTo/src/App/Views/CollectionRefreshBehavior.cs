/*
 * Attached to an ItemsControl, this behavior listens to the control's Items collection. After each
 * removal it refreshes the default view of the ItemsSource, so any sorting, filtering or grouping
 * on that view is applied again. Every other kind of change is ignored.
 */
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace App.Views
{
    public sealed class CollectionRefreshBehavior : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            ((INotifyCollectionChanged)this.AssociatedObject.Items).CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnItemsChanged);
        }

        /// <summary>
        /// Removes the handler added in OnAttached, so the control's collection no longer holds a
        /// reference to the behavior after detaching.
        /// </summary>
        protected override void OnDetaching()
        {
            ((INotifyCollectionChanged)this.AssociatedObject.Items).CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnItemsChanged);
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Remove)
                return;
            CollectionViewSource.GetDefaultView((object)this.AssociatedObject.ItemsSource).Refresh();
        }
    }
}
