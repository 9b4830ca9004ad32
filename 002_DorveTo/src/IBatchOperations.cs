/*
 * Asynchronous edits on items addressed by integer index, several taking a read-only index
 * collection so one call covers many items, alongside whole-set switches, Initialize and Commit.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

internal interface IBatchOperations
{
	Task DeleteItems(IReadOnlyCollection<int> indices);

	Task MoveItems(IReadOnlyCollection<int> indices);

	Task CopyItems(IReadOnlyCollection<int> indices);

	Task SetItemsVisible(IReadOnlyCollection<int> indices, bool visible);

	Task SetItemsLocked(IReadOnlyCollection<int> indices, bool locked);

	/// <summary>
	/// parentIndex is nullable, so an item can be inserted without a parent index.
	/// </summary>
	Task InsertItem(int index, string name, int? parentIndex);

	Task Initialize();

	Task RemoveItem(int index);

	/// <summary>
	/// Takes a plain IEnumerable of indices rather than a read-only collection.
	/// </summary>
	Task AssignItems(int targetIndex, IEnumerable<int> indices);

	Task SetAllEnabled(bool enabled);

	Task SetAllFlags(bool first, bool second);

	Task Commit();

	Task SetRecording(bool recording);
}
