/// <summary>
/// What one token request carries to the broker, the sign-in events and the reports: the render
/// session it runs in, and whether the account or layer it reports on is locked.
/// </summary>
internal sealed class CacheContext
{
    private readonly RenderSession _session;

    private bool _locked;

    public CacheContext(RenderSession session)
    {
        _session = session;
    }

    public RenderSession GetSession() => _session;

    public void SetLocked(bool locked) { _locked = locked; }
}
