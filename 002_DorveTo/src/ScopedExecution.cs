/// <summary>
/// Runs a load through a browser host that lives for the duration of the call.
/// </summary>
internal sealed class ScopedExecution : UriLoaderBase
{
	private BrowserHost browser;

	public ScopedExecution(HostContext2 host, RenderSession session)
	{
		SetUserState(host?.GetOwner());
		SetSyncContext(host?.GetSyncContext());
		SetSession(session);
	}

	protected override AuthResult LoadCore()
	{
		BrowserHost host = new BrowserHost(GetUserState());
		host.SetSession(GetSession());
		browser = host;
		// The host is disposed when this block ends, including when Authenticate throws.
		using (host)
		{
			return browser.Authenticate(GetRequestUri(), GetBaseUri());
		}
	}
}
