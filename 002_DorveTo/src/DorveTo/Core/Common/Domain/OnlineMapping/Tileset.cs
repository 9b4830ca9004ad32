namespace DorveTo.Core.Common.Domain.OnlineMapping
{
    /// <summary>
    /// The online map tiles that MapTileDownloader fetches: aerial imagery or the base road map.
    /// </summary>
    internal enum Tileset
    {
        Imagery,
        Base_Road
    }
}
