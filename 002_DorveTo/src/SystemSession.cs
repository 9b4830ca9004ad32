using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

/// <summary>
/// Sign-in in the system browser: the platform opens the request address in the default browser,
/// and the identity provider's redirect is received on this machine's loopback address, whose
/// query is the result. The redirect address must be a loopback one.
/// </summary>
internal sealed class SystemSession : IEndpointClient
{
    private readonly ISettingsReader platform;
    private readonly ILogger2 logger;
    private readonly SystemWebViewOptions options;

    public SystemSession(ISettingsReader platform, ILogger2 logger, object ownerWindow, SystemWebViewOptions options)
    {
        this.platform = platform;
        this.logger = logger;
        this.options = options;
    }

    public async Task<AuthResult> ExchangeAsync(Uri requestUri, Uri redirectUri, RenderSession session, CancellationToken cancellationToken)
    {
        using (HttpListener listener = new HttpListener())
        {
            string prefix = redirectUri.GetLeftPart(UriPartial.Path);
            listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            listener.Start();
            await platform.ApplyAsync(requestUri.AbsoluteUri).ConfigureAwait(false);
            HttpListenerContext context;
            // Stopping the listener ends the wait when the sign-in is cancelled.
            using (cancellationToken.Register(listener.Stop))
            {
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception ex) when (cancellationToken.IsCancellationRequested && (ex is HttpListenerException || ex is ObjectDisposedException))
                {
                    throw new OperationCanceledException(cancellationToken);
                }
            }
            AuthResult result = AuthResult.ParseUri(context.Request.Url.AbsoluteUri);
            string page = result.GetKind() == ResultCode2.None ? options?.HtmlMessageSuccess : options?.HtmlMessageError;
            byte[] body = Encoding.UTF8.GetBytes(page ?? "<html><body>Sign-in finished; this window can be closed.</body></html>");
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            logger.Info("System browser sign-in redirect received on " + prefix);
            return result;
        }
    }

    /// <summary>
    /// A loopback redirect address with no port gets a free port of this machine.
    /// </summary>
    public Uri ResolveUri(Uri uri)
    {
        if (uri == null || !uri.IsLoopback)
        {
            throw new MsalClientException(MsalError.LoopbackRedirectUri, "The system browser sign-in needs a loopback redirect address.");
        }
        if (!uri.IsDefaultPort)
        {
            return uri;
        }
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return new UriBuilder(uri) { Port = port }.Uri;
    }
}
