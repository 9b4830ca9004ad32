/*
 * Lists IPropertyProvider items, all at once or by an optional group, with generic overloads typed
 * to any IPropertyProvider subtype.
 */
using System.Collections.Generic;

internal interface ICollectionQuery
{
    IReadOnlyList<IPropertyProvider> GetAllItems();
    IReadOnlyList<IPropertyProvider> GetItemsPage(int? group);
    IReadOnlyList<T> GetItemsPage<T>(int? group) where T : IPropertyProvider;
    IReadOnlyList<IPropertyProvider> GetItemsOrDefault(int? group);
    IReadOnlyList<T> GetItemsOrDefault<T>(int? group) where T : IPropertyProvider;
}
