/// <summary>
/// Holds five independent strings: title, subtitle, footer, caption and notes. Each has a plain get
/// and set pair with no checks. All start null, and nothing in the class links one value to
/// another.
/// </summary>
internal sealed class LabelSet
{
    private string title;
    public string GetTitle()
    {
        return title;
    }
    public void SetTitle(string value)
    {
        title = value;
    }
    private string subtitle;
    public string GetSubtitle()
    {
        return subtitle;
    }
    public void SetSubtitle(string value)
    {
        subtitle = value;
    }
    private string footer;
    public string GetFooter()
    {
        return footer;
    }
    public void SetFooter(string value)
    {
        footer = value;
    }
    private string caption;
    public string GetCaption()
    {
        return caption;
    }
    public void SetCaption(string value)
    {
        caption = value;
    }
    private string notes;
    public string GetNotes()
    {
        return notes;
    }
    public void SetNotes(string value)
    {
        notes = value;
    }
}
