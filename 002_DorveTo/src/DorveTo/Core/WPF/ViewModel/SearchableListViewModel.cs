/*
 * Keeps a list of searchable items behind a WPF collection view that shows only items whose
 * ShouldShow is true. Setting SearchText splits the text into words, gives them to every item,
 * then refreshes the view so the filter runs again.
 */
using PostSharp.Patterns.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using DorveTo.Core.WPF.ViewModel.Search;

namespace DorveTo.Core.WPF.ViewModel
{
    [NotifyPropertyChanged]
    public class SearchableListViewModel<T> : ISearchableListViewModel<T>
        where T : ISearchableItem
    {
        private List<T> _items;
        private string _searchText;

        protected SearchableListViewModel(IEnumerable<T> items)
        {
            // The list is a snapshot, so later changes to the passed sequence don't reach the
            // view.
            _items = items.ToList();
            Items = (ListCollectionView)CollectionViewSource.GetDefaultView(_items);
            Items.Filter = vm => ((T)vm).ShouldShow;
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Same text returns early, skipping the split, the item updates and the refresh.
                if (_searchText == value)
                    return;

                _searchText = value;

                List<string> searchTextParts = SearchTextMatcher.SplitWords(value);
                foreach (T item in _items)
                {
                    item.SearchTextParts = searchTextParts;
                }

                // The filter is only re-evaluated on Refresh.
                Items.Refresh();
            }
        }

        public ListCollectionView Items { get; }

        public IEnumerable<T> NonFilteredItemsTyped => _items;
    }
}
