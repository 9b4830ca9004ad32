/*
 * Holds items in two forms: as tree nodes and as base property providers. Each form has its own
 * add, get and contains calls. Changes are published as an observable of read-only tree-node
 * lists. Removal and AddItems accept only tree nodes, while Clear empties the collection as a
 * whole.
 */
using System;
using System.Collections.Generic;

internal interface IItemCollection3
{
    IObservable<IReadOnlyList<ITreeNode>> GetItemChanges();
    void AddRange(IEnumerable<ITreeNode> items);
    /// <summary>
    /// Array overload for property providers, next to the enumerable form of AddRange.
    /// </summary>
    void AddRange(IPropertyProvider[] items);
    void Clear();
    void AddRange(IEnumerable<IPropertyProvider> items);
    void AddItems(ITreeNode[] items);
    IReadOnlyCollection<ITreeNode> GetItems();
    IReadOnlyCollection<IPropertyProvider> GetBaseItems();
    bool ContainsItem(ITreeNode item);
    bool ContainsBaseItem(IPropertyProvider item);
    void RemoveItem(ITreeNode item);
    void RemoveItems(IEnumerable<ITreeNode> items);
}
