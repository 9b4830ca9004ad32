/// <summary>
/// One run of a text split by SearchTextMatcher.Highlight: the characters and whether they matched
/// a search word.
/// </summary>
internal sealed class SearchTextPart
{
    private readonly bool _isMatch;

    public SearchTextPart(string text, bool isMatch)
    {
        Text = text;
        _isMatch = isMatch;
    }

    public string Text { get; }

    public bool ShouldBeHighlighted() => _isMatch;
}
