/*
 * Derives statistics from the parts collectionQuery returns, split into three kinds by interface.
 * Each count is that kind's highest read order plus one. Each CountBy method moves a selection of
 * parts one step along the read order and reports where the moved parts land. All six share
 * EnsureTwoRepatriations, which ranks parts through RepatriateToEndOfStations, swaps selected
 * parts past unselected neighbours, and returns part-to-new-index entries; the Alt variants move
 * toward the start.
 */
using System.Collections.Generic;
using System.Linq;

sealed partial class GraphDepthCalculator : IStatisticsProvider
{
    private readonly ICollectionQuery collectionQuery;

    public GraphDepthCalculator(ICollectionQuery collectionQuery)
    {
        this.collectionQuery = collectionQuery;
    }

    int IStatisticsProvider.GetTotalCount()
    {
        // Read orders 0, 3 and 1 give 4, and no layers give 0; a negative read order never raises
        // the count.
        int count = 0;
        foreach (var layer in GetColorLayers())
        {
            if (layer.GetReadOrder() >= count)
            {
                count = layer.GetReadOrder() + 1;
            }
        }
        return count;
    }

    int IStatisticsProvider.GetDistinctCount()
    {
        int count = 0;
        foreach (var item in GetCompositeItems())
        {
            if (item.GetReadOrder() >= count)
            {
                count = item.GetReadOrder() + 1;
            }
        }
        return count;
    }

    int IStatisticsProvider.GetMissingCount()
    {
        int count = 0;
        foreach (var attachable in GetAttachables())
        {
            if (attachable.GetReadOrder() >= count)
            {
                count = attachable.GetReadOrder() + 1;
            }
        }
        return count;
    }

    IDictionary<IAttachable2, int> IStatisticsProvider.CountByIvm(IEnumerable<IAttachable2> items)
    {
        // The set only answers membership, so duplicate items, or items not in the collection,
        // have no effect; true moves the selection toward later read orders.
        var dict = EnsureTwoRepatriations(new HashSet<IDocumentPart>((IEnumerable<IDocumentPart>)items), new List<IDocumentPart>((IEnumerable<IDocumentPart>)GetAttachables()), true);
        return dict.ToDictionary(i => (IAttachable2)i.Key, i => i.Value);
    }

    IDictionary<IColorLayer, int> IStatisticsProvider.CountByGry(IEnumerable<IColorLayer> items)
    {
        var dict = EnsureTwoRepatriations(new HashSet<IDocumentPart>((IEnumerable<IDocumentPart>)items), new List<IDocumentPart>((IEnumerable<IDocumentPart>)GetColorLayers()), true);
        return dict.ToDictionary(i => (IColorLayer)i.Key, i => i.Value);
    }

    IDictionary<ICompositeItem, int> IStatisticsProvider.CountByEyr(IEnumerable<ICompositeItem> items)
    {
        var dict = EnsureTwoRepatriations(new HashSet<IDocumentPart>((IEnumerable<IDocumentPart>)items), new List<IDocumentPart>((IEnumerable<IDocumentPart>)GetCompositeItems()), true);
        return dict.ToDictionary(i => (ICompositeItem)i.Key, i => i.Value);
    }

    IDictionary<IAttachable2, int> IStatisticsProvider.CountByIvmAlt(IEnumerable<IAttachable2> items)
    {
        // false moves the selection toward earlier read orders.
        var dict = EnsureTwoRepatriations(new HashSet<IDocumentPart>((IEnumerable<IDocumentPart>)items), new List<IDocumentPart>((IEnumerable<IDocumentPart>)GetAttachables()), false);
        return dict.ToDictionary(i => (IAttachable2)i.Key, i => i.Value);
    }

    IDictionary<IColorLayer, int> IStatisticsProvider.CountByGryAlt(IEnumerable<IColorLayer> items)
    {
        var dict = EnsureTwoRepatriations(new HashSet<IDocumentPart>((IEnumerable<IDocumentPart>)items), new List<IDocumentPart>((IEnumerable<IDocumentPart>)GetColorLayers()), false);
        return dict.ToDictionary(i => (IColorLayer)i.Key, i => i.Value);
    }

    IDictionary<ICompositeItem, int> IStatisticsProvider.CountByEyrAlt(IEnumerable<ICompositeItem> items)
    {
        var dict = EnsureTwoRepatriations(new HashSet<IDocumentPart>((IEnumerable<IDocumentPart>)items), new List<IDocumentPart>((IEnumerable<IDocumentPart>)GetCompositeItems()), false);
        return dict.ToDictionary(i => (ICompositeItem)i.Key, i => i.Value);
    }

    private static IDictionary<IDocumentPart, int> EnsureTwoRepatriations(ISet<IDocumentPart> startTraces, List<IDocumentPart> allStations, bool forwards)
    {
        // Fewer than two parts, or an empty selection, leave nothing to swap.
        if (allStations.Count < 2 || startTraces.Count == 0)
        {
            return new Dictionary<IDocumentPart, int>();
        }
        var dict = RepatriateToEndOfStations(allStations);

        if (forwards)
        {
            // Descending i lets an unselected part that was just swapped down be swapped again
            // past the next selected part, so a run of selected parts shifts up one place as a
            // block. With A, B, C and A and B selected, the order becomes A, C, B and then C, A,
            // B. A selected part in the last place stays.
            for (int i = dict.Count - 2; i >= 0; i--)
            {
                if (startTraces.Contains(dict[i]) && !startTraces.Contains(dict[i + 1]))
                {
                    var swap = dict[i];
                    dict[i] = dict[i + 1];
                    dict[i + 1] = swap;
                }
            }
        }
        else
        {
            // Ascending i mirrors the forward pass: a run of selected parts shifts one place
            // toward index 0, and a selected part at index 0 stays.
            for (int i = 1; i < dict.Count; ++i)
            {
                if (startTraces.Contains(dict[i]) && !startTraces.Contains(dict[i - 1]))
                {
                    var swap = dict[i];
                    dict[i] = dict[i - 1];
                    dict[i - 1] = swap;
                }
            }
        }

        // Each entry is compared with the part's read order, not its old index, so unless read
        // orders are exactly 0 to n-1, unmoved parts appear too.
        return dict.Where(i => i.Key != i.Value.GetReadOrder()).ToDictionary(i => i.Value, i => i.Key);
    }

    /// <summary>
    /// The shown terrain state's layers of each kind (with the pinned ones), whose read orders the
    /// counts and moves work on.
    /// </summary>
    private List<IColorLayer> GetColorLayers()
    {
        return collectionQuery.GetItemsOrDefault(null).OfType<IColorLayer>().ToList();
    }

    private List<ICompositeItem> GetCompositeItems()
    {
        // A part that implements several of these interfaces appears in each kind's list.
        return collectionQuery.GetItemsOrDefault(null).OfType<ICompositeItem>().ToList();
    }

    private List<IAttachable2> GetAttachables()
    {
        return collectionQuery.GetItemsOrDefault(null).OfType<IAttachable2>().ToList();
    }

    private static IDictionary<int, IDocumentPart> RepatriateToEndOfStations(List<IDocumentPart> allStations)
    {
        // OrderBy is stable, so equal read orders keep their list order; the keys run from 0 to
        // count minus one, which the swap loops index directly.
        return allStations.OrderBy(i => i.GetReadOrder())
                .Select((i, index) => (station: i, index: index))
                .ToDictionary(i => i.index, i => i.station);
    }
}
