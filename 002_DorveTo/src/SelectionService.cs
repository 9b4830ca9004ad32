using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.SelectionInfo;

/// <summary>
/// The info box's selection commands (ItemInfoDisplayViewModel): a click on an item type's count
/// selects the visible items of that type, keeping the current selection while Ctrl is held.
/// </summary>
internal sealed class SelectionService : ISelectionService
{
    private readonly IItemCollection3 selection;
    private readonly IDataProvider items;

    public SelectionService(IItemCollection3 selection, IDataProvider items)
    {
        this.selection = selection;
        this.items = items;
    }

    Task ISelectionService.SetTypeSelectedAsync(ProjectItemType itemType, bool keepAppend)
    {
        var ofType = items.GetVisibleEntities().Where(item => TypeOf(item) == itemType).ToList();
        if (!keepAppend)
            selection.Clear();
        selection.AddRange(ofType);
        return Task.CompletedTask;
    }

    // Nothing in the build recomputes an item's info records (ItemInfoVisitor has no caller), and
    // the two info box handlers that call these are bound to no command: they do nothing.
    Task ISelectionService.UpdateItemsAsync(List<ItemInfoRecord> records) => Task.CompletedTask;

    Task ISelectionService.RefreshAsync() => Task.CompletedTask;

    private static ProjectItemType TypeOf(IPropertyProvider item)
    {
        var visitor = new ProjectItemTypeVisitor3();
        item.Accept(visitor);
        return visitor.GetItemType();
    }
}
