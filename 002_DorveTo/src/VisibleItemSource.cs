/*
 * Answers IDataProvider queries by filtering items from two stores: collectionQuery supplies paged
 * items and sources, and itemCollection supplies base items. Most queries narrow the items by
 * runtime type with OfType and then keep only those whose IsVisible is true. GetPoints2 and
 * GetLines skip the visibility filter. Area selection runs one visitor over each visible item, and
 * entity lookups by id compare GetLayerId.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed partial class VisibleItemSource : IDataProvider
{
    private readonly IEventStreamProvider eventStreamProvider;
    private readonly ICollectionQuery collectionQuery;
    private readonly IItemCollection3 itemCollection;

    public VisibleItemSource(IEventStreamProvider eventStreamProvider, ICollectionQuery collectionQuery, IItemCollection3 itemCollection)
    {
        this.eventStreamProvider = eventStreamProvider;
        this.collectionQuery = collectionQuery;
        this.itemCollection = itemCollection;
    }

    IEnumerable<IInputStatus> IDataProvider.GetSources()
    {
        return collectionQuery.GetAllItems().OfType<IInputStatus>();
    }

    IEnumerable<IPropertyProvider> IDataProvider.GetBlocks(int? page)
    {
        return collectionQuery.GetItemsOrDefault(page).OfType<IVisibleItem>().Where(item => item.IsVisible);
    }

    IEnumerable<IStrokeStyleProvider> IDataProvider.GetPoints2()
    {
        // Unlike GetPoints, there is no IsVisible filter, so hidden stroke-style items are
        // included.
        return itemCollection.GetBaseItems().OfType<IStrokeStyleProvider>();
    }

    IReadOnlyCollection<IMarkerStyle> IDataProvider.GetLines()
    {
        // ToList builds the result now, so the caller gets a fixed collection rather than a lazy
        // query.
        return itemCollection.GetBaseItems().OfType<IMarkerStyle>().ToList();
    }

    IEnumerable<IStrokeStyleProvider> IDataProvider.GetPoints()
    {
        return itemCollection.GetBaseItems().OfType<IStrokeStyleProvider>().Where(item => item.IsVisible);
    }

    IEnumerable<IStyledItem> IDataProvider.GetStyledItems()
    {
        return itemCollection.GetBaseItems().OfType<IStyledItem>().Where(item => item.IsVisible);
    }

    IEnumerable<AreaResult> IDataProvider.GetAreas()
    {
        return itemCollection.GetBaseItems().OfType<AreaResult>().Where(item => item.IsVisible);
    }

    IEnumerable<ITreeNode> IDataProvider.GetSelectableIn(ReadOnlyPointList area)
    {
        // One visitor is reused for all items, and its matches are read right after each Accept,
        // before the next item is visited.
        MatchingItemsVisitor visitor = new MatchingItemsVisitor(area);
        List<ITreeNode> selection = new List<ITreeNode>();

        foreach (IVisibleItem item in collectionQuery.GetItemsOrDefault(null).OfType<IVisibleItem>())
        {
            if (item.IsVisible)
            {
                item.Accept(visitor);

                // An item adds an ItemSelection only when HasMatches is true for it.
                if (visitor.HasMatches())
                {
                    selection.Add(new ItemSelection(item, visitor.GetMatchedItems()));
                }
            }
        }

        return selection;
    }
    
    IEnumerable<IPropertyProvider> IDataProvider.GetAllEntities()
    {
        return EnumerateAllEntities();
    }

    IEnumerable<IPropertyProvider> IDataProvider.GetVisibleEntities()
    {
        return EnumerateVisibleEntities();
    }

    IReadOnlyList<IPropertyProvider> IDataProvider.GetEntityAt(int id)
    {
        List<IPropertyProvider> entities = new List<IPropertyProvider>();
        var streams = eventStreamProvider.GetItems();

        foreach (var stream in streams)
        {
            // Each stream is queried as a page, and entities whose GetLayerId equals id are
            // appended in stream order. With no streams, the list is empty.
            entities.AddRange(collectionQuery.GetItemsPage(stream).Where(entity => entity.GetLayerId() == id));
        }

        return entities;
    }

    IReadOnlyList<IPropertyProvider> IDataProvider.GetEntityRange(int id, int? page)
    {
        // Uses the same id filter as GetEntityAt, but only on the one given page.
        return collectionQuery.GetItemsPage(page).Where(entity => entity.GetLayerId() == id).ToList();
    }
}
