/*
 * Splits one change stream into five typed streams of drawing state. Each change the source emits
 * is filtered by item kind into a fresh list for that kind. The explicit IDrawingStateSource
 * methods return those streams through private accessors. The five streams are built once in the
 * constructor, and every later call returns the same instance. Nothing subscribes to the source
 * until a caller subscribes to one of the streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

internal sealed class ObservableFilterSource : IDrawingStateSource
{
    private readonly IObservable<IReadOnlyList<IPropertyDescriptor>> propertyDescriptors;
    private readonly IObservable<IReadOnlyList<IProjectItemOperation>> projectItemOperations;
    private readonly IObservable<IReadOnlyList<IItemHandle>> itemHandles;
    private readonly IObservable<IReadOnlyList<IGroupItem>> groupItems;
    private readonly IObservable<IReadOnlyList<IVersionedItem>> versionedItems;

    /// <summary>
    /// Calls ObserveChanges once per kind. Whether those calls share one underlying subscription depends
    /// on what the source returns.
    /// </summary>
    public ObservableFilterSource(IObservableList source)
    {
        // OfType keeps every element that implements the interface, so an item implementing two of
        // these interfaces shows up in both lists. A change holding one descriptor and two group
        // items yields a one-item list here, and a change holding none still emits an empty list.
        propertyDescriptors = source.ObserveChanges().Select(m => m.OfType<IPropertyDescriptor>().ToList());

        projectItemOperations = source.ObserveChanges().Select(m => m.OfType<IProjectItemOperation>().ToList());

        groupItems = source.ObserveChanges().Select(m => m.OfType<IGroupItem>().ToList());

        itemHandles = source.ObserveChanges().Select(m => m.OfType<IItemHandle>().ToList());

        versionedItems = source.ObserveChanges().Select(m => m.OfType<IVersionedItem>().ToList());
    }

    /// <summary>
    /// These explicit implementations can be reached only through an IDrawingStateSource reference,
    /// and each one forwards to its private accessor.
    /// </summary>
    IObservable<IReadOnlyList<IVersionedItem>> IDrawingStateSource.GetVersionedItems()
    {
        return VersionedItemsStream();
    }

    IObservable<IReadOnlyList<IPropertyDescriptor>> IDrawingStateSource.GetPropertyDescriptors()
    {
        return PropertyDescriptorsStream();
    }

    IObservable<IReadOnlyList<IItemHandle>> IDrawingStateSource.GetItemHandles()
    {
        return ItemHandlesStream();
    }

    IObservable<IReadOnlyList<IGroupItem>> IDrawingStateSource.GetGroupItems()
    {
        return GroupItemsStream();
    }

    IObservable<IReadOnlyList<IProjectItemOperation>> IDrawingStateSource.GetProjectItemOperations()
    {
        return ProjectItemOperationsStream();
    }

    private IObservable<IReadOnlyList<IPropertyDescriptor>> PropertyDescriptorsStream()
    {
        return propertyDescriptors;
    }

    private IObservable<IReadOnlyList<IProjectItemOperation>> ProjectItemOperationsStream()
    {
        return projectItemOperations;
    }

    private IObservable<IReadOnlyList<IItemHandle>> ItemHandlesStream()
    {
        return itemHandles;
    }

    private IObservable<IReadOnlyList<IGroupItem>> GroupItemsStream()
    {
        return groupItems;
    }

    private IObservable<IReadOnlyList<IVersionedItem>> VersionedItemsStream()
    {
        return versionedItems;
    }
}
