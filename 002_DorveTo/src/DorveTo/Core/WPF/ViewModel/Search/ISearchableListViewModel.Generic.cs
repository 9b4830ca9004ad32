using System.Collections.Generic;

namespace DorveTo.Core.WPF.ViewModel.Search
{
    /// <summary>
    /// The searchable list with its items typed.
    /// </summary>
    public interface ISearchableListViewModel<T> : ISearchableListViewModel
        where T : ISearchableItem
    {
        IEnumerable<T> NonFilteredItemsTyped { get; }
    }
}
