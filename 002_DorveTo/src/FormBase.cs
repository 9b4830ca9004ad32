using System;
using System.Windows.Forms;
using Microsoft.Identity.Client;

/// <summary>
/// Stand-in for the base of the embedded sign-in dialog: a plain form holding the project's web
/// browser control (WebBrowserHost) that loads the identity provider's page (at the address the
/// sign-in settings give, on this machine) and watches each navigation for the redirect address,
/// whose query becomes the result.
/// </summary>
public abstract class FormBase : Form
{
    private readonly object ownerWindow;
    private readonly WebBrowserHost browser;
    private RenderSession session;
    private Uri requestUri;
    private Uri redirectUri;
    private AuthResult result;

    protected FormBase(object ownerWindow)
    {
        this.ownerWindow = ownerWindow;
        browser = new WebBrowserHost { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
        browser.AddBeforeNavigateHandler(OnDocumentEvent);
        // A page of the main frame that fails to load before the redirect ends the dialog with its
        // status code.
        browser.AddNavigateErrorHandler((sender, e) =>
        {
            if (result == null && string.IsNullOrEmpty(e.GetFrameName()))
            {
                e.Cancel = true;
                ApplyResultCode(e.GetStatusCode());
            }
        });
        Controls.Add(browser);
        Load += (sender, e) => browser.Navigate(requestUri);
    }

    protected WebBrowser GetBrowser() => browser;

    protected IWin32Window GetOwnerWindow() => ownerWindow as IWin32Window;

    /// <summary>
    /// Runs the action on the owner window's thread when the owner is a control of another thread.
    /// </summary>
    protected void InvokeOnOwnerThread(Action action)
    {
        Control owner = ownerWindow as Control;
        if (owner != null && owner.InvokeRequired)
        {
            owner.Invoke(action);
        }
        else
        {
            action();
        }
    }

    internal void SetResult(AuthResult value)
    {
        result = value;
    }

    protected Exception CreateUiFailedException(int code)
    {
        return new MsalClientException(MsalError.AuthenticationUiFailedError, "The sign-in dialog ended with code " + code + ".");
    }

    internal void SetSession(RenderSession value)
    {
        session = value;
    }

    /// <summary>
    /// Loads the request address in the dialog and returns the result of the redirect, or the
    /// result set while the dialog ran (a cancel).
    /// </summary>
    internal AuthResult Authenticate(Uri request, Uri redirect)
    {
        session?.GetCancellationToken().ThrowIfCancellationRequested();
        requestUri = request;
        redirectUri = redirect;
        result = null;
        ResetState();
        return result;
    }

    /// <summary>
    /// After the dialog, the redirect address is no longer watched.
    /// </summary>
    protected virtual void ResetState()
    {
        redirectUri = null;
    }

    /// <summary>
    /// A navigation to the redirect address is stopped; its query is the result and the dialog is
    /// accepted.
    /// </summary>
    protected virtual void OnDocumentEvent(object sender, BeforeNavigateEventArgs e)
    {
        if (redirectUri != null && e.GetUrl().StartsWith(redirectUri.GetLeftPart(UriPartial.Path), StringComparison.OrdinalIgnoreCase))
        {
            e.Cancel = true;
            result = AuthResult.ParseUri(e.GetUrl());
            AcceptDialog();
        }
    }

    protected abstract void AcceptDialog();

    protected abstract void ApplyResultCode(int code);
}
