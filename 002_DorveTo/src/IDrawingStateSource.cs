using System;
using System.Collections.Generic;

/// <summary>
/// The streams of the drawing state's changes: items versioned, property descriptors, removed item
/// handles, layer groups and project item operations.
/// </summary>
internal interface IDrawingStateSource
{
    IObservable<IReadOnlyList<IVersionedItem>> GetVersionedItems();

    IObservable<IReadOnlyList<IPropertyDescriptor>> GetPropertyDescriptors();

    IObservable<IReadOnlyList<IItemHandle>> GetItemHandles();

    IObservable<IReadOnlyList<IGroupItem>> GetGroupItems();

    IObservable<IReadOnlyList<IProjectItemOperation>> GetProjectItemOperations();
}
