/// <summary>
/// The sign-in client's configuration that the client's services are handed (the render session
/// passes it to the session logger). The program's files read none of its values.
/// </summary>
internal sealed class ConnectionSettings
{
}
