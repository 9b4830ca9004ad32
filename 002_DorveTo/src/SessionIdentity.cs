/// <summary>
/// Holds a single identity string that callers can read or replace.
/// </summary>
internal sealed class SessionIdentity
{
    public string IdentityId { set; get; }
}
