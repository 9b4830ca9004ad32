/*
 * Adapts a horizontal coordinate system into a searchable list entry. Its description is the text
 * that search terms are matched against and highlighted in, and ShouldShow reports that match.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.WPF.ViewModel.Highlight;
using DorveTo.Core.WPF.ViewModel.Search;

namespace DorveTo.Core.WPF.ViewModel
{
	class HorizontalCoordinateSystemListItem: ISearchableItem
	{
		private SearchHighlightTextViewModel _description;
		private readonly HorizontalCoordinateSystem _coordinateSystem;
		public HorizontalCoordinateSystemListItem(HorizontalCoordinateSystem coordinateSystem)
		{
			_coordinateSystem = coordinateSystem;
			// The description string is taken once here, so later filtering always uses this
			// captured text.
			Description = new SearchHighlightTextViewModel
				(CoordinateSystem.Description);
		}

		/// <summary>
		/// Search terms live inside this object, so replacing it drops the current terms.
		/// </summary>
		public SearchHighlightTextViewModel Description 
		{
			get => _description;
			set => _description = value;
		}

		public IEnumerable<string> SearchTextParts
		{
			get => Description.SearchTextParts; 
			set => Description.SearchTextParts = value;
		}

		public bool ShouldShow
		{
			get => Description.IsMatch;
		}

		public HorizontalCoordinateSystem CoordinateSystem => _coordinateSystem;

		/// <summary>
		/// Same object as Description under a second name.
		/// </summary>
		public SearchHighlightTextViewModel DisplayText { get => Description; }

	}
}
