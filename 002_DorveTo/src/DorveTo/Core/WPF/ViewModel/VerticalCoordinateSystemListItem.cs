/*
 * Wraps a vertical coordinate system as a searchable list entry. Search terms pass straight to the
 * description's highlight view model, and visibility and display both read that same object.
 */
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.WPF.ViewModel.Highlight;
using DorveTo.Core.WPF.ViewModel.Search;
using System.Collections.Generic;

namespace DorveTo.Core.WPF.ViewModel
{
    class VerticalCoordinateSystemListItem : ISearchableItem
    {
        public VerticalCoordinateSystemListItem(VerticalCoordinateSystem coordinateSystem)
        {
            this.CoordinateSystem = coordinateSystem;
            // A null coordinate system throws here, since its description is read at once.
            this.Description = new SearchHighlightTextViewModel(this.CoordinateSystem.Description);
        }

        /// <summary>
        /// Replacing this drops search terms set on the previous instance.
        /// </summary>
        public SearchHighlightTextViewModel Description { get; set; }

        public IEnumerable<string> SearchTextParts
        {
            get
            {
                return Description.SearchTextParts;
            }
            set
            {
                Description.SearchTextParts = value;
            }
        }

        public bool ShouldShow
        {
            get
            {
                return Description.IsMatch;
            }
        }

        public VerticalCoordinateSystem CoordinateSystem { get; }

        /// <summary>
        /// Same instance as Description, not a copy.
        /// </summary>
        public SearchHighlightTextViewModel DisplayText => Description;
    }
}
