/*
 * A search-filterable view-model entry for one project in a list, holding its short name, full
 * name, icon URIs, last-opened text, ProjectInfo and select command. Search is delegated to the
 * ProjectShortName highlight object: search terms assigned here are forwarded to it, and
 * ShouldShow reports its IsMatch result.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.WPF.ViewModel.Highlight;
using DorveTo.Core.WPF.ViewModel.Search;

namespace DorveTo.Core.WPF.ViewModel
{
    [DebuggerDisplay("{this.ProjectShortName.Text,nq}")]
    public class ProjectsListItem : ISearchableItem
    {
        private SearchHighlightTextViewModel _projectShortName;
        private string _projectFullName;
        private string _fullNameImageSourceUri;
        private string _lastOpened;
        private string _syncStatusImageSourceUri;
        private ProjectInfo _projectInfo;
        private ICommand _editCommand;

        /// <summary>
        /// Both accessors dereference ProjectShortName, so it must be assigned before search terms
        /// are set or read, or a NullReferenceException is thrown.
        /// </summary>
        public IEnumerable<string> SearchTextParts
        {
            get => this.ProjectShortName.SearchTextParts;
            set => this.ProjectShortName.SearchTextParts = value;
        }

        /// <summary>
        /// Like SearchTextParts, this needs ProjectShortName to be non-null.
        /// </summary>
        public bool ShouldShow => this.ProjectShortName.IsMatch;

        public SearchHighlightTextViewModel ProjectShortName
        {
            get => _projectShortName;
            set => _projectShortName = value;
        }

        /// <summary>
        /// Returns the same instance as ProjectShortName, so assigning a new ProjectShortName also
        /// changes DisplayText.
        /// </summary>
        public SearchHighlightTextViewModel DisplayText => ProjectShortName;

        public string ProjectFullName
        {
            get => _projectFullName;
            set => _projectFullName = value;
        }

        public string FullNameImageSourceUri
        {
            get => _fullNameImageSourceUri;
            set => _fullNameImageSourceUri = value;
        }

        /// <summary>
        /// False for both null and "", so an empty URI hides the icon, not just a missing one.
        /// </summary>
        public bool IsFullNameIconVisible => !string.IsNullOrEmpty(this.FullNameImageSourceUri);

        public string LastOpened
        {
            get => _lastOpened;
            set => _lastOpened = value;
        }

        public string SyncStatusImageSourceUri
        {
            get => _syncStatusImageSourceUri;
            set => _syncStatusImageSourceUri = value;
        }

        public ProjectInfo ProjectInfo
        {
            get => _projectInfo;
            set => _projectInfo = value;
        }

        public ICommand OnSelectCommand
        {
            get => this._editCommand;
            set => this._editCommand = value;
        }
    }
}
