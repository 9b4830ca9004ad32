/// <summary>
/// I am the data.
/// </summary>
internal sealed class AccountRecord : ReportBase
{
  private bool enabled;
  private string label;
  private IEntityInfo account;
  private bool locked;

  public bool IsEnabled()
  {
    return enabled;
  }

  public void SetEnabled(bool value)
  {
    enabled = value;
  }

  public string GetLabel()
  {
    return label;
  }

  public void SetLabel(string value)
  {
    label = value;
  }

  public IEntityInfo Account
  {
    get
    {
      return account;
    }

    set
    {
      account = value;
    }
  }

  public bool IsLocked()
  {
    return locked;
  }

  public void SetLocked(bool value)
  {
    locked = value;
  }

  public void WriteTo(ILogger2 log)
  {
    log.Info(StringResolver.ResolveString(-1973308448));
    // Only whether the label has text is logged, never the label itself. Null and empty both log
    // False.
    var hasLabel = !string.IsNullOrEmpty(GetLabel());
    log.Info(StringResolver.ResolveString(-1973308758) + hasLabel);

    // InfoDetail gets two texts. The first holds the account's text, or a fixed fallback when it
    // is null. The second holds only whether an account is set.
    log.InfoDetail(StringResolver.ResolveString(-1973308524) + (Account == null ? StringResolver.ResolveString(-1973309150) : Account.ToString()), StringResolver.ResolveString(-1973308524) + (Account != null));

    log.Info(StringResolver.ResolveString(-1973308696) + IsEnabled());
  }
}
