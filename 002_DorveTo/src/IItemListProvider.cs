/*
 * Returns a typed read-only item list for an optional index.
 */
using System.Collections.Generic;

internal interface IItemListProvider
{
    IReadOnlyList<T> GetItemsOrDefault<T>(int? index) where T : IPropertyProvider;
}
