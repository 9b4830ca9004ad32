/// <summary>
/// Downloads map tiles covering a rectangle at a zoom level from a Tileset into a TileMosaic.
/// Progress goes to a callback that takes a double and returns a Task. The second overload also
/// takes a maximum tile count.
/// </summary>
internal interface IMapTileDownloader
{
    System.Threading.Tasks.Task<TileMosaic> DownloadTiles(
        Rectangle2 area,
        int zoomLevel,
        DorveTo.Core.Common.Domain.OnlineMapping.Tileset tileset,
        System.Func<double, System.Threading.Tasks.Task> progress);
    System.Threading.Tasks.Task<TileMosaic> DownloadTiles(
        Rectangle2 area,
        int zoomLevel,
        int maxTiles,
        DorveTo.Core.Common.Domain.OnlineMapping.Tileset tileset,
        System.Func<double, System.Threading.Tasks.Task> progress);
}
