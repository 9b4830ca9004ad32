using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Stand-in for the sign-in run whose browser is never shown (the window context asks for an STA
/// thread): a hidden web browser loads the request address on the loader's STA thread, and its
/// messages are pumped until it is sent to the redirect address, whose query is the result. A run
/// that does not get there within a minute, or whose session is cancelled, ends as cancelled.
/// </summary>
internal sealed class StaUiRunner : UriLoaderBase
{
    private static readonly TimeSpan MaxWait = TimeSpan.FromMinutes(1);

    public StaUiRunner(HostContext2 context, RenderSession session)
    {
        SetUserState(context?.GetOwner());
        SetSession(session);
    }

    protected override AuthResult LoadCore()
    {
        AuthResult result = null;
        string redirect = GetBaseUri().GetLeftPart(UriPartial.Path);
        CancellationToken token = GetSession()?.GetCancellationToken() ?? CancellationToken.None;
        using (WebBrowser browser = new WebBrowser { ScriptErrorsSuppressed = true })
        {
            browser.Navigating += (sender, e) =>
            {
                if (e.Url.AbsoluteUri.StartsWith(redirect, StringComparison.OrdinalIgnoreCase))
                {
                    e.Cancel = true;
                    result = AuthResult.ParseUri(e.Url.AbsoluteUri);
                }
            };
            browser.Navigate(GetRequestUri());
            Stopwatch watch = Stopwatch.StartNew();
            while (result == null && watch.Elapsed < MaxWait && !token.IsCancellationRequested)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
        return result ?? AuthResult.Create(ResultCode2.Cancelled);
    }
}
