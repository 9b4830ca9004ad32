using System.Collections.Generic;

namespace DorveTo.Core.WPF.ViewModel.Highlight
{
    /// <summary>
    /// A text split into the parts that a highlighting text block shows plain or highlighted.
    /// </summary>
    public interface IHighlightTextViewModel
    {
        string Text { get; }

        IEnumerable<IHighlightTextPart> Parts { get; }
    }
}
