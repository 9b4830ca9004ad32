/// <summary>
/// What the connection settings hold as their resolver. Nothing sets, reads or calls it yet, so it
/// has no members.
/// </summary>
internal sealed class ConnectionResolver
{
}
