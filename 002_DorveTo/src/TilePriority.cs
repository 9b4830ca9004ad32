/// <summary>
/// The priority with which a map tile is fetched.
/// </summary>
internal enum TilePriority
{
}
