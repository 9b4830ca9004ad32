/*
 * Contract for selection: replace item records, select or deselect a whole item type, and refresh,
 * all asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.SelectionInfo;

internal interface ISelectionService
{
    Task UpdateItemsAsync(List<ItemInfoRecord> items);
    Task SetTypeSelectedAsync(ProjectItemType itemType, bool selected);
    Task RefreshAsync();
}
