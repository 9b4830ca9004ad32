/// <summary>
/// Named only by its registration line (MappingBootstrap); nothing calls it, so it has no members.
/// </summary>
internal interface gby
{
}
