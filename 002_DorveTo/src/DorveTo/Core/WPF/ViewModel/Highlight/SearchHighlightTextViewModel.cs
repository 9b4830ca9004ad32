/*
 * Holds a fixed text plus the current search terms. IsMatch decides whether the text passes the
 * filter, and Parts splits it into highlighted and plain pieces via SearchTextMatcher.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorveTo.Core.WPF.ViewModel.Highlight
{
	public class SearchHighlightTextViewModel: IHighlightTextViewModel
	{
		private readonly string _text;
		public SearchHighlightTextViewModel(string text)
		{
			_text = text;
		}

		public string Text => _text;

		public IEnumerable<string> SearchTextParts { get ; set; } = new List<string>();

		public bool IsMatch
		{
			get 
			{ 
				// With no search terms every item matches, so an empty search shows everything.
				if(!SearchTextParts.Any())
				{
					return true;
				}
				else
				{
					return SearchTextMatcher.AllContain(SearchTextParts, Text);
				}
			}
		}

		public IEnumerable<IHighlightTextPart> Parts
		{
			get
			{
				// Runs the matcher again on every read and returns a new list.
				return SearchTextMatcher.Highlight(SearchTextParts, Text).Select(part => new HighlightTextPart(part.Text, part.ShouldBeHighlighted())).ToList();
			}
		}
	}
}
