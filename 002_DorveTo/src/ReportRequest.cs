using System.Collections.Generic;

internal sealed class ReportRequest : ReportBase
{
    private string name;

    private IEntityInfo account;

    private IEnumerable<string> tags;

    private string title;

    private string subtitle;

    private KeyValuePair<string, string>? header;

    public string GetName()
    {
        var returnValue = this.name;
        return returnValue;
    }

    public void SetName(string value)
    {
        this.name = value;
    }

    public IEntityInfo Account
    {
        get
        {
            var returnValue = this.account;
            return returnValue;
        }

        set
        {
            this.account = value;
        }
    }

    public IEnumerable<string> GetTags()
    {
        var returnValue = this.tags;
        return returnValue;
    }

    public void SetTags(IEnumerable<string> value)
    {
        this.tags = value;
    }

    public string GetTitle()
    {
        var returnValue = this.title;
        return returnValue;
    }

    public void SetTitle(string value)
    {
        this.title = value;
    }

    public string GetSubtitle()
    {
        var returnValue = this.subtitle;
        return returnValue;
    }

    public void SetSubtitle(string value)
    {
        this.subtitle = value;
    }

    public KeyValuePair<string, string>? GetHeader()
    {
        var returnValue = this.header;
        return returnValue;
    }

    public void SetHeader(KeyValuePair<string, string>? value)
    {
        this.header = value;
    }

    /// <summary>
    /// The title becomes the writer's identifier and the subtitle its note. The status and settings
    /// are always the defaults, and the name and header are not copied.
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
