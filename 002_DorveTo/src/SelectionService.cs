using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.SelectionInfo;

/// <summary>
/// The info box's selection commands (ItemInfoDisplayViewModel): a click on an item type's count
/// selects the visible items of that type, keeping the current selection while Ctrl is held.
/// It also hands the info box the records of a single selected item (ItemInfoVisitor) through the
/// selection sink, again when that item changes and on RefreshAsync.
/// </summary>
internal sealed class SelectionService : ISelectionService
{
    private readonly IItemCollection3 selection;
    private readonly IDataProvider items;
    private readonly ISelectionSink sink;
    private readonly Func<ITreeNode, ItemInfoVisitor> newVisitor;

    public SelectionService(IItemCollection3 selection, IDataProvider items, ISelectionSink sink, IObservableList changes,
        ICoordinateSystemService coordinateSystems, IEventStreamProvider states, IListSelection layers, IMaterialPalette materials,
        ICoordinateSystemFactory2 rasters, IUnitSettings2 units, IHorizontalSystemSource horizontalSystem, ICurrentValueSource category)
    {
        this.selection = selection;
        this.items = items;
        this.sink = sink;
        newVisitor = node => new ItemInfoVisitor(coordinateSystems, states, layers, materials, rasters, node.GetItems(),
            units.GetUnitSet(), horizontalSystem.GetHorizontalSystem(), category.GetCurrent());
        selection.GetItemChanges().Subscribe(_ => ShowInfo());
        changes.ObserveChanges().Subscribe(changed => {
            if (changed.OfType<IProjectItemOperation>().Any(change => selection.ContainsBaseItem(change.GetItemContext())))
                ShowInfo();
        });
    }

    Task ISelectionService.SetTypeSelectedAsync(ProjectItemType itemType, bool keepAppend)
    {
        var ofType = items.GetVisibleEntities().Where(item => TypeOf(item) == itemType).ToList();
        if (!keepAppend)
            selection.Clear();
        selection.AddRange(ofType);
        return Task.CompletedTask;
    }

    // Nothing shows what the point records handed in here are recomputed into; the info box
    // handler that calls this is bound to no command.
    Task ISelectionService.UpdateItemsAsync(List<ItemInfoRecord> records) => Task.CompletedTask;

    Task ISelectionService.RefreshAsync()
    {
        ShowInfo();
        return Task.CompletedTask;
    }

    /// <summary>
    /// One selected item shows its records, with the refresh allowed where its volumes can be
    /// stale; anything else (nothing, several items, several points of a group) shows none.
    /// </summary>
    private void ShowInfo()
    {
        var nodes = selection.GetItems();
        ItemInfoVisitor visitor = null;
        if (nodes.Count == 1)
            nodes.Single().SelectedItem.Accept(visitor = newVisitor(nodes.Single()));
        var records = visitor?.GetItemInfos();
        sink.SetDisplayInfo(records == null ? null : new ItemDisplayInfo { InfoRecords = records, CanRecalculateInfo = visitor.GetNeedsRefresh() });
    }

    private static ProjectItemType TypeOf(IPropertyProvider item)
    {
        var visitor = new ProjectItemTypeVisitor3();
        item.Accept(visitor);
        return visitor.GetItemType();
    }
}
