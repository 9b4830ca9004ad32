/*
 * Keeps the current selection as one entry per selected item. An entry either covers the whole
 * item (no children) or a subset of a point symbol's features. Each entry added or removed is
 * reported to the change applier with its children and an on/off flag. After a change, the full
 * list of entries is pushed to subscribers of the item change stream. Two outside streams also act
 * on the selection: handles reported by the observable list drop their whole entries, and
 * descriptors of certain property types pass their selected items to the applier again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

using DorveTo.Core.Common.Domain.Property;

internal sealed class SelectionStore
    : IItemCollection3
    , IRefreshable7
{
    #region Private fields

    private readonly IChangeApplier changeApplier;

    /// <summary>
    /// Keyed by the selected item. The value's GetItems is null for a whole selection; otherwise it
    /// holds the chosen children.
    /// </summary>
    private readonly IDictionary< IPropertyProvider, ITreeNode > selectedItems;

    private readonly IObservable< IReadOnlyList< ITreeNode > > itemChangesObservable;

    /// <summary>
    /// Exposed only as an observable; each emission is a snapshot built by PublishChanges.
    /// </summary>
    private readonly ISubject< IReadOnlyList< ITreeNode > > itemChanges =
        new Subject< IReadOnlyList< ITreeNode > >();
    #endregion Private fields

    #region Constructor

    public SelectionStore(
        IDrawingStateSource drawingStateSource,
        IChangeApplier changeApplier,
        IObservableList observableList )
    {
        this.changeApplier = changeApplier;

        selectedItems = new Dictionary< IPropertyProvider, ITreeNode >();

        observableList.ObserveChanges().Subscribe(
            h =>
            {
                bool atLeastOneItemWasRemoved = false;

                foreach( var payloadReceiver in h )
                {
                    var itemHandle = payloadReceiver as IItemHandle;

                    if( itemHandle is null )
                        continue;

                    // A query with null children removes the whole entry, whatever children it
                    // held.
                    if( RemoveEntry( new ItemSelection( itemHandle.GetItemContext(), null ) ) )
                    {
                        atLeastOneItemWasRemoved = true;
                    }
                }

                if( atLeastOneItemWasRemoved )
                {
                    PublishChanges();
                }
            } );

        drawingStateSource.GetPropertyDescriptors().Subscribe(
            l =>
            {
                foreach( var descriptor in l )
                {
                    var propertyType = descriptor.GetPropertyType();

                    // For these property types, a still-selected item is passed to the applier
                    // with null children and true. The dictionary is left unchanged and nothing is
                    // published.
                    if( propertyType == default( PropertyType )
                        || propertyType == PropertyType.RemovedControlPoint
                        || propertyType == PropertyType.RemovedGeometricParameter )
                    {
                        if( selectedItems.ContainsKey( descriptor.GetItemContext() ) )
                        {
                            changeApplier.ApplyUpdate( descriptor.GetItemContext(), null, true );
                        }
                    }
                }
            } );

        itemChangesObservable = itemChanges;
    }
    #endregion Constructor

    #region Implementation of interface IItemCollection3

    IObservable< IReadOnlyList< ITreeNode > > IItemCollection3.GetItemChanges()
    {
        return GetItemChangesObservable();
    }

    void IItemCollection3.AddRange(
        IEnumerable< ITreeNode > items )
    {
        // Each AddRange overload replaces the whole selection rather than extending it. The
        // provider overloads wrap each provider as a whole-item entry.
        ReplaceEntries( items.ToList() );
    }

    void IItemCollection3.AddRange(
        IPropertyProvider[] items )
    {
        ReplaceEntries( items.Select( c => new ItemSelection( c, null ) ).ToList() );
    }

    void IItemCollection3.AddRange(
        IEnumerable< IPropertyProvider > items )
    {
        ReplaceEntries( items.Select( c => new ItemSelection( c, null ) ).ToList() );
    }

    void IItemCollection3.AddItems(
        ITreeNode[] items )
    {
        foreach( ITreeNode i in items )
        {
            AddEntry( i );
        }

        PublishChanges();
    }

    void IItemCollection3.Clear()
    {
        ClearEntries();
    }

    IReadOnlyCollection< ITreeNode > IItemCollection3.GetItems()
    {
        return selectedItems.Values.ToList();
    }

    IReadOnlyCollection< IPropertyProvider > IItemCollection3.GetBaseItems()
    {
        // Only whole-item entries count as base items; entries limited to some children are left
        // out.
        return selectedItems.Values.Where( c => c.GetItems() == null ).Select( c => c.SelectedItem ).ToList();
    }

    bool IItemCollection3.ContainsItem(
        ITreeNode item )
    {
        return ContainsEntry( item );
    }

    bool IItemCollection3.ContainsBaseItem(
        IPropertyProvider item )
    {
        return selectedItems.ContainsKey( item );
    }

    void IItemCollection3.RemoveItem(
        ITreeNode item )
    {
        if( RemoveEntry( item ) )
        {
            PublishChanges();
        }
    }

    /// <summary>
    /// Works as a toggle: unselected items are added, and whole items and non-point symbols are
    /// removed. For point symbols, each listed child flips its membership. Example: an entry
    /// holding {a, b} and a request of {b, c} add c and remove b, leaving {a, c}.
    /// </summary>
    void IItemCollection3.RemoveItems( IEnumerable< ITreeNode > items )
    {
        foreach( var m in items )
        {
            if( selectedItems.ContainsKey( m.SelectedItem ) == false )
            {
                AddEntry( m );

                continue;
            }

            if( m.GetItems() != null )
            {
                var pointSymbol = m.SelectedItem as IPointSymbol;

                if( pointSymbol != null )
                {
                    var existingChildren = selectedItems[ pointSymbol ].GetItems();

                    // The known set is taken before any add, so children added in this pass are
                    // not removed again. A whole entry counts all of the symbol's features as
                    // known.
                    var knownChildren = existingChildren == null ? new HashSet< IFlagProvider2 >( pointSymbol.GetFeatures() ) : new HashSet< IFlagProvider2 >( existingChildren );

                    var childrenToAdd = new List< IFlagProvider2 >();

                    var childrenToRemove = new List< IFlagProvider2 >();

                    foreach( var i in m.GetItems() )
                    {
                        if( knownChildren.Contains( i ) )
                        {
                            childrenToRemove.Add( i );
                        }
                        else
                        {
                            childrenToAdd.Add( i );
                        }
                    }

                    if( childrenToAdd.Any() )
                    {
                        AddEntry( new ItemSelection( m.SelectedItem, childrenToAdd ) );
                    }

                    if( childrenToRemove.Any() == false )
                        continue;

                    RemoveEntry( new ItemSelection( m.SelectedItem, childrenToRemove ) );

                    continue;
                }
            }

            RemoveEntry( m );
        }

        // Publishes once at the end, even when no entry changed.
        PublishChanges();
    }
    #endregion Implementation of interface IItemCollection3

    #region Implementation of interface IRefreshable7

    void IRefreshable7.Refresh()
    {
        // Refresh and Clear both notify only if something was selected.
        ClearEntries();
    }
    #endregion Implementation of interface IRefreshable7

    #region Private methods

    private IObservable< IReadOnlyList< ITreeNode > > GetItemChangesObservable()
    {
        return itemChangesObservable;
    }

    private void ReplaceEntries( IReadOnlyList< ITreeNode > items )
    {
        // Every old entry is first reported as deselected, then the new ones are applied.
        // Subscribers see a single snapshot, even when the new list is empty.
        RemoveAllEntries();

        foreach( var i in items )
        {
            AddEntry( i );
        }

        PublishChanges();
    }

    private void AddEntry( ITreeNode item )
    {
        // An already selected item is merged. A whole point-symbol entry is first expanded to all
        // its features, so a partial add unions with them.
        if( selectedItems.ContainsKey( item.SelectedItem ) )
        {
            IReadOnlyCollection< IFlagProvider2 > existingChildren = selectedItems[ item.SelectedItem ].GetItems();

            if( existingChildren == null )
            {
                var pointSymbol = item.SelectedItem as IPointSymbol;

                if( pointSymbol != null )
                {
                    existingChildren = pointSymbol.GetFeatures().ToList();
                }
            }

            // An incoming whole item replaces the entry whole. Otherwise this throws if the
            // existing entry is whole and not a point symbol.
            if( item.GetItems() == null )
            {
                selectedItems[ item.SelectedItem ] = item;
            }
            else
            {
                // Example: existing {a, b} plus incoming {b, c} stores {a, b, c}, since Union
                // drops the duplicate.
                var children = existingChildren.Union( item.GetItems() );

                selectedItems[ item.SelectedItem ] = new ItemSelection( item.SelectedItem, children );
            }
        }
        else
        {
            selectedItems.Add( item.SelectedItem, item );
        }

        // The applier receives only the incoming children, not the merged set.
        changeApplier.ApplyUpdate( item.SelectedItem, item.GetItems(), true );
    }

    private bool RemoveEntry( ITreeNode item )
    {
        var removed = false;

        // Whole removal drops the entry and reports the children it held, or null if the entry was
        // whole.
        if( item.GetItems() == null )
        {
            if( selectedItems.ContainsKey( item.SelectedItem ) )
            {
                var existingChildren = selectedItems[ item.SelectedItem ].GetItems();

                removed = selectedItems.Remove( item.SelectedItem );

                changeApplier.ApplyUpdate( item.SelectedItem, existingChildren, false );
            }
        }
        else if( selectedItems.ContainsKey( item.SelectedItem ) )
        {
            // Partial removal applies only to point symbols; for other items nothing changes and
            // false is returned.
            var pointSymbol = item.SelectedItem as IPointSymbol;

            if( pointSymbol != null )
            {
                var existingChildren = selectedItems[ pointSymbol ].GetItems();

                // A whole entry starts from all features. Example: with features {a, b, c}
                // selected whole, removing {b} leaves {a, c}, and removing all three drops the
                // entry.
                var remainingChildren = existingChildren == null ? new HashSet< IFlagProvider2 >( pointSymbol.GetFeatures() ) : new HashSet< IFlagProvider2 >( existingChildren );

                foreach( var i in item.GetItems() )
                {
                    remainingChildren.Remove( i );
                }

                if( remainingChildren.Count > 0 )
                {
                    selectedItems[ pointSymbol ] = new ItemSelection( pointSymbol, remainingChildren );
                }
                else
                {
                    selectedItems.Remove( pointSymbol );
                }

                // Reports the requested children as given, not the set that was actually held.
                changeApplier.ApplyUpdate( item.SelectedItem, item.GetItems(), false );

                removed = true;
            }
        }

        return removed;
    }

    private void ClearEntries()
    {
        var shouldNotify = selectedItems.Any();

        RemoveAllEntries();

        if( shouldNotify )
        {
            PublishChanges();
        }
    }

    private void RemoveAllEntries()
    {
        // Each entry is reported as deselected before the dictionary is emptied, so the applier
        // sees every previous entry.
        foreach( var i in selectedItems.Values )
        {
            changeApplier.ApplyUpdate( i.SelectedItem, i.GetItems(), false );
        }

        selectedItems.Clear();
    }

    private bool ContainsEntry( ITreeNode item )
    {
        if( selectedItems.ContainsKey( item.SelectedItem ) == false )
            return false;

        // Non-point symbols match on the key alone. For point symbols, a whole query matches only
        // a whole entry. A partial query matches a whole entry or one that holds every queried
        // child.
        if( item.SelectedItem is IPointSymbol )
        {
            if( item.GetItems() == null )
                return selectedItems[ item.SelectedItem ].GetItems() == null;

            var allowedItems = selectedItems[ item.SelectedItem ].GetItems();

            if( allowedItems == null )
                return true;

            return item.GetItems().All( c => allowedItems.Contains( c ) );
        }

        return true;
    }

    private void PublishChanges()
    {
        // Sends a copied list, so subscribers hold a snapshot that later edits do not touch.
        itemChanges.OnNext( selectedItems.Values.ToList() );
    }
    #endregion Private methods
}
