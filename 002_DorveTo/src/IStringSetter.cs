/// <summary>
/// Write-only setters for title, label, comment and caption strings.
/// </summary>
internal interface IStringSetter
{
    void SetTitle(string title);

    void SetLabel(string label);

    void SetComment(string comment);

    void SetCaption(string caption);
}
