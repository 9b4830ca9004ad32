/*
 * Models one path entry for a searchable list, and the list view model that holds such entries.
 * Each PathListViewItem routes search text into its PathShortName highlight model and takes its
 * visibility from that model's match result. PathListViewModel only passes its items to
 * SearchableListViewModel.
 */
using PostSharp.Patterns.Model;
using System.Collections.Generic;
using System.Diagnostics;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.WPF.ViewModel.Highlight;
using DorveTo.Core.WPF.ViewModel.Search;

namespace DorveTo.Core.WPF.ViewModel
{
    [DebuggerDisplay("{this.PathShortName.Text,nq}")]
    public class PathListViewItem : ISearchableItem
    {
        private string pathImageSourceUri;
        private SearchHighlightTextViewModel pathShortName;
        private string pathDisplayName;
        private string displayNameImageSourceUri;
        private string lastOpened;
        private PathStorageInfo pathStorageInfo;

        /// <summary>
        /// Both accessors forward to PathShortName, so it must be set first; while it is null,
        /// either one throws.
        /// </summary>
        public IEnumerable<string> SearchTextParts
        {
            get => this.PathShortName.SearchTextParts;
            set => this.PathShortName.SearchTextParts = value;
        }

        /// <summary>
        /// Visibility comes entirely from the highlight model's match state, so it follows the last
        /// SearchTextParts given.
        /// </summary>
        public bool ShouldShow => this.PathShortName.IsMatch;
        public string PathImageSourceUri { get => this.pathImageSourceUri; set => this.pathImageSourceUri = value; }
        public SearchHighlightTextViewModel PathShortName { get => this.pathShortName; set => this.pathShortName = value; }
        /// <summary>
        /// Same object as PathShortName, so what is displayed and what is matched always agree.
        /// </summary>
        public SearchHighlightTextViewModel DisplayText => this.PathShortName;
        public string PathDisplayName { get => this.pathDisplayName; set => this.pathDisplayName = value; }
        public string DisplayNameImageSourceUri { get => this.displayNameImageSourceUri; set => this.displayNameImageSourceUri = value; }
        public string LastOpened { get => this.lastOpened; set => this.lastOpened = value; }
        public PathStorageInfo PathStorageInfo { get => this.pathStorageInfo; set => this.pathStorageInfo = value; }
    }

    [NotifyPropertyChanged]
    public class PathListViewModel : SearchableListViewModel<PathListViewItem>
    {
        public PathListViewModel(IEnumerable<PathListViewItem> items)
            : base(items)
        {
        }
    }
}
