// Stand-in for Dropbox.Api, which no registry serves: the client, its settings and errors, and the
// sign-in flow. The sign-in is a plain stand-in that lets the code go on: the authorize address
// is the caller's own redirect address with a code, and the code is turned into a token that
// carries the account's e-mail (the setting DROPBOX_STANDIN_ACCOUNT, by default the user's name
// at localhost); no app key is needed. The routes work on the local folder of LocalDropbox.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Dropbox.Api.Common;

namespace Dropbox.Api
{
    public sealed class DropboxClientConfig
    {
        public DropboxClientConfig(string userAgent)
        {
            UserAgent = userAgent;
        }

        public string UserAgent { get; }

        public HttpClient HttpClient { get; set; }
    }

    public sealed class DropboxClient : IDisposable
    {
        private readonly string _email;
        private readonly PathRoot _pathRoot;

        public DropboxClient(string oauth2RefreshToken, string appKey, DropboxClientConfig config)
            : this(oauth2RefreshToken, null)
        {
        }

        private DropboxClient(string token, PathRoot pathRoot)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentNullException("oauth2RefreshToken");
            }
            _email = LocalDropbox.EmailOf(token);
            _pathRoot = pathRoot;
            Users = new Users.UsersUserRoutes(this);
            Files = new Files.FilesUserRoutes(this);
            Sharing = new Sharing.SharingUserRoutes(this);
        }

        public Users.UsersUserRoutes Users { get; }

        public Files.FilesUserRoutes Files { get; }

        public Sharing.SharingUserRoutes Sharing { get; }

        /// <summary>The account's e-mail; throws as the service does when the token is not valid.</summary>
        internal string Email
        {
            get
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(DropboxClient));
                }
                return _email ?? throw new AuthException("invalid_access_token");
            }
        }

        public DropboxClient WithPathRoot(PathRoot pathRoot)
        {
            var rootId = Dropbox.Api.Users.UsersUserRoutes.AccountFor(Email).RootInfo.RootNamespaceId;
            if (pathRoot is PathRoot.Root root && root.Value != rootId)
            {
                throw new PathRootException(new PathRootError.InvalidRoot(rootId));
            }
            return new DropboxClient(LocalDropbox.TokenFor(Email), pathRoot);
        }

        private bool _disposed;

        public void Dispose()
        {
            _disposed = true;
        }
    }

    /// <summary>A route's error, carrying the route's error union.</summary>
    public class ApiException<TError> : DropboxException
    {
        public ApiException(TError errorResponse, string message)
            : base(message)
        {
            ErrorResponse = errorResponse;
        }

        public TError ErrorResponse { get; }
    }

    public class DropboxException : Exception
    {
        public DropboxException(string message)
            : base(message)
        {
        }
    }

    public sealed class HttpException : DropboxException
    {
        public HttpException(int statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }

    public sealed class AuthException : DropboxException
    {
        public AuthException(string message)
            : base(message)
        {
        }
    }

    public sealed class PathRootException : ApiException<PathRootError>
    {
        public PathRootException(PathRootError error)
            : base(error, "invalid_root")
        {
        }
    }

    public enum OAuthResponseType
    {
        Token,
        Code
    }

    public enum TokenAccessType
    {
        Legacy,
        Online,
        Offline
    }

    public sealed class OAuth2Response
    {
        public OAuth2Response(string accessToken, string refreshToken, string state)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            State = state;
        }

        public string AccessToken { get; }

        public string RefreshToken { get; }

        public string State { get; }
    }

    /// <summary>The sign-in flow: a plain stand-in with no outside host (see the file's top).</summary>
    public sealed class PKCEOAuthFlow
    {
        public const string AccountSetting = "DROPBOX_STANDIN_ACCOUNT";

        public Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId, string redirectUri = null,
            string state = null, bool forceReapprove = false, bool disableSignup = false, string requireRole = null,
            bool forceReauthentication = false, TokenAccessType tokenAccessType = TokenAccessType.Legacy)
        {
            var account = Environment.GetEnvironmentVariable(AccountSetting);
            if (string.IsNullOrEmpty(account))
            {
                account = Environment.UserName + "@localhost";
            }
            var builder = new UriBuilder(redirectUri ?? "http://localhost/");
            builder.Query = "code=" + Uri.EscapeDataString(account) + "&state=" + Uri.EscapeDataString(state ?? string.Empty);
            return builder.Uri;
        }

        public Task<OAuth2Response> ProcessCodeFlowAsync(Uri responseUri, string appKey, string redirectUri = null,
            string state = null, HttpClient client = null)
        {
            string code = null;
            string returnedState = null;
            foreach (var pair in responseUri.Query.TrimStart('?').Split('&'))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length != 2)
                {
                    continue;
                }
                var value = Uri.UnescapeDataString(kv[1]);
                if (kv[0] == "code")
                {
                    code = value;
                }
                else if (kv[0] == "state")
                {
                    returnedState = value;
                }
            }
            if (state != null && returnedState != state)
            {
                throw new ArgumentException("The state in the redirect does not match.");
            }
            if (string.IsNullOrEmpty(code) || !code.Contains("@"))
            {
                throw new OAuth2Exception("invalid_grant");
            }
            var token = LocalDropbox.TokenFor(code);
            return Task.FromResult(new OAuth2Response(token, token, returnedState));
        }
    }

    public sealed class OAuth2Exception : Exception
    {
        public OAuth2Exception(string error)
            : base(error)
        {
        }
    }
}

namespace Dropbox.Api.Common
{
    public abstract class PathRoot
    {
        public sealed class Home : PathRoot
        {
            public static readonly Home Instance = new Home();
        }

        public sealed class Root : PathRoot
        {
            public Root(string value)
            {
                Value = value;
            }

            public string Value { get; }
        }
    }

    public abstract class PathRootError
    {
        public bool IsInvalidRoot => this is InvalidRoot;

        public InvalidRoot AsInvalidRoot => this as InvalidRoot;

        public sealed class InvalidRoot : PathRootError
        {
            public InvalidRoot(string value)
            {
                Value = value;
            }

            /// <summary>The root namespace id that the account has.</summary>
            public string Value { get; }

            public override string ToString() => Value;
        }
    }
}

namespace Dropbox.Api
{
    /// <summary>
    /// The certificate pinning check. This stand-in reaches no Dropbox host and pins no
    /// certificate, so it knows no root key and accepts none.
    /// </summary>
    public static class DropboxCertHelper
    {
        public static bool IsKnownRootCertPublicKey(string publicKeyString)
        {
            return false;
        }
    }
}
