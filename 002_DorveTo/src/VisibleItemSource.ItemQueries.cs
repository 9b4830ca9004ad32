using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The rest of the item queries: a null index asks for the items of every page, as in GetBlocks.
/// </summary>
internal sealed partial class VisibleItemSource
{
    IEnumerable<IPropertyProvider> IDataProvider.GetEntitiesIn(ReadOnlyPointList area)
    {
        MatchingItemsVisitor visitor = new MatchingItemsVisitor(area);
        List<IPropertyProvider> entities = new List<IPropertyProvider>();

        foreach (IVisibleItem item in collectionQuery.GetItemsOrDefault(null).OfType<IVisibleItem>())
        {
            if (item.IsVisible)
            {
                item.Accept(visitor);
                if (visitor.HasMatches())
                {
                    entities.Add(item);
                }
            }
        }

        return entities;
    }

    bool IDataProvider.HasEntities() => collectionQuery.GetAllItems().Count > 0;

    IList<IScalableItem> IDataProvider.GetGroups() => collectionQuery.GetAllItems().OfType<IScalableItem>().ToList();

    IList<IAttachable2> IDataProvider.GetLayers(int? index) => collectionQuery.GetItemsOrDefault(index).OfType<IAttachable2>().ToList();

    IEnumerable<IColorLayer> IDataProvider.GetSections(int? index) => collectionQuery.GetItemsOrDefault(index).OfType<IColorLayer>();

    IEnumerable<ICompositeItem> IDataProvider.GetComposites(int? index) => collectionQuery.GetItemsOrDefault(index).OfType<ICompositeItem>();

    IList<ILabelSource> IDataProvider.GetLabels(int? index) => collectionQuery.GetItemsOrDefault(index).OfType<ILabelSource>().ToList();

    IList<T> IDataProvider.GetEntitiesOf<T>() => collectionQuery.GetAllItems().OfType<T>().ToList();

    private IEnumerable<IPropertyProvider> EnumerateAllEntities() => collectionQuery.GetAllItems();

    /// <summary>
    /// Hidden items are left out, as in GetBlocks.
    /// </summary>
    private IEnumerable<IPropertyProvider> EnumerateVisibleEntities() =>
        collectionQuery.GetAllItems().OfType<IVisibleItem>().Where(item => item.IsVisible);
}
