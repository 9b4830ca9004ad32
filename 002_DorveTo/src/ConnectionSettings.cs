/// <summary>
/// The sign-in client's configuration that the client's services are handed (the render session
/// passes it to the session logger).
/// </summary>
internal sealed partial class ConnectionSettings
{
}
