// Stand-in for the sign-in service of the account (ITextStream, as the program registers it): a
// plain stand-in that lets the code run and reaches no host outside this machine. Signing in signs
// in the account that the setting DORVETO_SIGNIN_ACCOUNT names (an environment variable; by default
// the user's name at localhost): its id is made from that name, so the same account always gets
// the same id, and each sign-in hands out a new access token, kept until sign-out. The account
// portal is the address that the setting DORVETO_ACCOUNT_PORTAL names, by default this machine's.
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

internal sealed class TextStream : ITextStream
{
    public const string AccountSetting = "DORVETO_SIGNIN_ACCOUNT";

    public const string PortalSetting = "DORVETO_ACCOUNT_PORTAL";

    private readonly object _lock = new object();

    private string _token;

    /// <summary>
    /// Signs in and answers the signed-in account's id.
    /// </summary>
    public Task<string> ReadTextAsync()
    {
        lock (_lock)
        {
            _token = Guid.NewGuid().ToString("N");
        }
        return Task.FromResult(GetAccountId(GetAccount()).ToString());
    }

    /// <summary>
    /// Opens the account portal.
    /// </summary>
    public Task FlushAsync()
    {
        Process.Start(new ProcessStartInfo(GetPortal()) { UseShellExecute = true });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Signs out: the access token is dropped.
    /// </summary>
    public Task CloseAsync()
    {
        lock (_lock)
        {
            _token = null;
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The access token, signing in first when no one is signed in.
    /// </summary>
    public async Task<string> ReadLineAsync()
    {
        string token = await ReadToEndAsync().ConfigureAwait(false);
        if (token != null)
        {
            return token;
        }
        await ReadTextAsync().ConfigureAwait(false);
        return await ReadToEndAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// The access token of the signed-in account, or null when no one is signed in.
    /// </summary>
    public Task<string> ReadToEndAsync()
    {
        lock (_lock)
        {
            return Task.FromResult(_token);
        }
    }

    private static string GetAccount()
    {
        string account = Environment.GetEnvironmentVariable(AccountSetting);
        return string.IsNullOrEmpty(account) ? Environment.UserName + "@localhost" : account;
    }

    private static string GetPortal()
    {
        string portal = Environment.GetEnvironmentVariable(PortalSetting);
        return string.IsNullOrEmpty(portal) ? "http://localhost/" : portal;
    }

    private static Guid GetAccountId(string account)
    {
        using (MD5 md5 = MD5.Create())
        {
            return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(account.ToLowerInvariant())));
        }
    }
}
