/*
 * Gathers diagnostic state through separate getter and setter pairs, then WriteReport turns it
 * into one multi-line text block for an ILogger2. The fields can be set in any order, and
 * WriteReport reads them all only when it is called. For the identifier, account and context, the
 * report records only whether a value is present, as True or False. It does not record their
 * contents. Settings, entries and status are written out as values.
 */
using System.Collections.Generic;
using System.Text;

internal sealed class DiagnosticReportWriter : ReportBase
{
  private ReportSettings _settings;
  private string _identifier;
  private IEntityInfo _account;
  private IUriResolver _context;
  private string _note;
  /// <summary>
  /// Starts as NamedValue2.Default, so WriteReport can call GetValue unless SetStatus was given
  /// null.
  /// </summary>
  private NamedValue2 _status = NamedValue2.Default;
  private readonly HostContext2 _messageLog = new HostContext2();
  private IEnumerable<string> _entries = new List<string>();

  public DiagnosticReportWriter()
  {
  }

  public NamedValue2 GetStatus()
    { return _status; }

  public void SetStatus(NamedValue2 status)
    { _status = status; }

  public HostContext2 GetMessageLog()
    { return _messageLog; }

  public IEnumerable<string> GetEntries()
    { return _entries; }

  public void SetEntries(IEnumerable<string> entries)
    { _entries = entries; }

  public ReportSettings GetSettings()
    { return _settings; }

  public void SetSettings(ReportSettings settings)
    { _settings = settings; }

  public string GetIdentifier()
    { return _identifier; }

  public void SetIdentifier(string identifier)
    { _identifier = identifier; }

  public IEntityInfo Account
  {
    get { return _account; }
    set { _account = value; }
  }

  public IUriResolver GetContext()
    { return _context; }

  public void SetContext(IUriResolver context)
    { _context = context; }

  public string GetNote()
    { return _note; }

  public void SetNote(string note)
    { _note = note; }

  public void WriteReport(ILogger2 logger)
  {
    var builder = new StringBuilder();
    builder.AppendLine(StringResolver.ResolveString(-1973308795));
    // A null identifier and an empty one both print False.
    builder.AppendLine(StringResolver.ResolveString(-1973308758) + (!string.IsNullOrEmpty(GetIdentifier())).ToString());
    builder.AppendLine(StringResolver.ResolveString(-1973308863) + (Account != null).ToString());
    // Settings has no default, so it must be set before WriteReport runs, or the ToString call
    // throws.
    builder.AppendLine(StringResolver.ResolveString(-1973308837) + GetSettings().ToString());
    // If entries were set to null, an empty list is joined in its place, so this line ends with an
    // empty value.
    builder.AppendLine(StringResolver.ResolveString(-1973308802) + string.Join(StringResolver.ResolveString(-1973308909), GetEntries() ?? new List<string>()));
    builder.AppendLine(StringResolver.ResolveString(-1973308901) + GetStatus().GetValue());
    builder.AppendLine(StringResolver.ResolveString(-1973308886) + (GetContext() != null).ToString());

    // The current message-log entry, if there is one, reaches the logger before the report text.
    GetMessageLog().GetCurrent()?.WriteTo(logger);
    logger.Write(builder.ToString());
  }
}
