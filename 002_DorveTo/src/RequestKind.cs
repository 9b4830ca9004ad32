/// <summary>
/// The kind of token request that a request builder makes and the connection settings record.
/// </summary>
internal enum RequestKind
{
    AuthorizationCode,
    DeviceCode,
    RefreshToken,
    AcquireTokenForClient,
    OnBehalfOf
}
