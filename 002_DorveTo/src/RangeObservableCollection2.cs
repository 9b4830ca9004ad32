using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

/// <summary>
/// An observable collection that raises a single notification for a range of changes.
/// </summary>
/// <typeparam name="T">The item type.</typeparam>
public sealed class RangeObservableCollection2<T> : ObservableCollection<T>
{
    /// <summary>
    /// Adds the items and raises one reset notification.
    /// </summary>
    /// <param name="items">The items to add.</param>
    public void AddRange(IEnumerable<T> items)
    {
        // Adding through Items bypasses the per-item CollectionChanged events; one notification is
        // raised at the end instead.
        foreach (T item in items)
        {
            this.Items.Add(item);
        }

        OnPropertyChanged(new PropertyChangedEventArgs(StringResolver.ResolveString(-1973036953)));
        OnPropertyChanged(new PropertyChangedEventArgs(StringResolver.ResolveString(-1973036635)));
        // A Reset tells bound views to reread the whole collection, which covers all added items
        // at once.
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    /// <summary>
    /// Replaces all items with the specified ones.
    /// </summary>
    /// <param name="items">The new items.</param>
    public void ReplaceAll(IEnumerable<T> items)
    {
        // Clearing Items raises no event; the Reset raised by AddRange covers both the clear and
        // the additions.
        this.Items.Clear();
        AddRange(items);
    }
}
