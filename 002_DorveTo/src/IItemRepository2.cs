using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Saves and loads import results in bulk.
/// </summary>
interface IItemRepository2
{
    Task SaveItemsAsync(List<ImportResult> items);

    Task<List<ImportResult>> LoadItemsAsync(List<string> paths);
}
