using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Reads files into import results, and puts import results into the project.
/// </summary>
interface IItemRepository2
{
    Task InsertItemsAsync(List<ImportResult> items);

    Task<List<ImportResult>> LoadItemsAsync(List<string> paths);
}
