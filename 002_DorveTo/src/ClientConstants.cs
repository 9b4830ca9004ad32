/// <summary>
/// The record of one sign-in call that a render session's observer holds: a scope target whose
/// properties the tracker applies when the call's scope ends. ApiIds names the kinds of token call.
/// </summary>
internal sealed class ClientConstants : IScopeTarget
{
    public enum ApiIds
    {
        None,
        AcquireTokenByAuthorizationCode,
        AcquireTokenByDeviceCode,
        AcquireTokenByRefreshToken,
        AcquireTokenForClient,
        AcquireTokenOnBehalfOf
    }
}
