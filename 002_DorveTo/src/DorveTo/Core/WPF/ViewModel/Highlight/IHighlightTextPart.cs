namespace DorveTo.Core.WPF.ViewModel.Highlight
{
    /// <summary>
    /// One piece of a split text and whether it is shown highlighted.
    /// </summary>
    public interface IHighlightTextPart
    {
        string Text { get; }

        bool Highlight { get; }
    }
}
