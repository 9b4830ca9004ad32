using System.Collections.Generic;

namespace DorveTo.Core.WPF.ViewModel.Search
{
    /// <summary>
    /// An item of a searchable list: it takes the words of the search and says whether it matches them.
    /// </summary>
    public interface ISearchableItem
    {
        IEnumerable<string> SearchTextParts { get; set; }

        bool ShouldShow { get; }
    }
}
