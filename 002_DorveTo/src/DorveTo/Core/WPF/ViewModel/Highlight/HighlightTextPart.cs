/*
 * Immutable pair of a text fragment and whether it is shown highlighted.
 */
namespace DorveTo.Core.WPF.ViewModel.Highlight
{
	class HighlightTextPart : IHighlightTextPart
	{
		private readonly string _text;
		private readonly bool _highlight;

		public HighlightTextPart(string text, bool highlight)
		{
			_text = text;
			_highlight = highlight;
		}
		
		public string Text => _text;

		public bool Highlight => _highlight;
	}
}
