using System.Collections.Generic;

internal sealed class ReportRequest : ReportBase
{
    private string name;

    private IEntityInfo account;

    private IEnumerable<string> tags;

    private string title;

    private string subtitle;

    /// <summary>
    /// Nullable, so null means no header has been set.
    /// </summary>
    private KeyValuePair<string, string>? header;

    public string GetName()
    {
        return this.name;
    }

    public void SetName(string value)
    {
        this.name = value;
    }

    public IEntityInfo Account
    {
        get
        {
            return this.account;
        }

        set
        {
            this.account = value;
        }
    }

    public IEnumerable<string> GetTags()
    {
        return this.tags;
    }

    public void SetTags(IEnumerable<string> value)
    {
        this.tags = value;
    }

    public string GetTitle()
    {
        return this.title;
    }

    public void SetTitle(string value)
    {
        this.title = value;
    }

    public string GetSubtitle()
    {
        return this.subtitle;
    }

    public void SetSubtitle(string value)
    {
        this.subtitle = value;
    }

    public KeyValuePair<string, string>? GetHeader()
    {
        return this.header;
    }

    public void SetHeader(KeyValuePair<string, string>? value)
    {
        this.header = value;
    }

    /// <summary>
    /// Builds a new writer on each call. Account and tags are copied across, the title becomes the
    /// identifier and the subtitle becomes the note, while status and settings are fixed to
    /// NamedValue2.Default and ReportSettings.NotSpecified. The name and header are not passed to
    /// the writer.
    /// </summary>
    public DiagnosticReportWriter ToDocument()
    {
        var writer = new DiagnosticReportWriter();
        writer.Account = this.Account;
        writer.SetEntries(this.GetTags());
        writer.SetIdentifier(this.GetTitle());
        writer.SetStatus(NamedValue2.Default);
        writer.SetSettings(ReportSettings.NotSpecified);
        writer.SetNote(this.GetSubtitle());
        return writer;
    }

    public void Visit(ILogger2 logger)
    {
    }
}
