using System.Collections.Generic;
using PostSharp.Patterns.Model;

using DorveTo.Core.WPF.ViewModel.Search;

namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// All list and search behaviour comes from the base class. The attribute adds PostSharp change
    /// notification.
    /// </summary>
    [NotifyPropertyChanged]
    internal class CoordinateSystemListViewModel<T> : SearchableListViewModel<T> where T : ISearchableItem
    {
        public CoordinateSystemListViewModel(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}
