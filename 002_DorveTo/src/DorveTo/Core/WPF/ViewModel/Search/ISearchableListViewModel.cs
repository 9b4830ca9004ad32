using System.Windows.Data;

namespace DorveTo.Core.WPF.ViewModel.Search
{
    /// <summary>
    /// A list that the search box filters: it takes the search text and shows the matching items.
    /// </summary>
    public interface ISearchableListViewModel
    {
        string SearchText { get; set; }

        ListCollectionView Items { get; }
    }
}
