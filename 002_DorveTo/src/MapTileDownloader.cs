/*
 * Fetches Azure Maps raster tiles that cover a geographic rectangle and assembles them into a
 * TileMosaic, together with the exact area the tiles span. The interface entry point first lowers
 * the zoom until the tile grid fits under a tile limit. The public method then turns the boundary
 * into a grid of tile indices and drains a shared queue of them with one worker per processor,
 * reporting progress while it waits. A worker failure is recorded and cancels the shared token,
 * and the first recorded failure is rethrown after the workers stop. Results are put back into
 * row-major order before the mosaic is built.
 */
using Azure;
using Azure.Core.GeoJson;
using Azure.Maps.Rendering;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain;
using DorveTo.Core.Common.Domain.OnlineMapping;

sealed class MapTileDownloader : IMapTileDownloader
{
    readonly IImageLoader _imageLoader;
    readonly MapTileSize _tileSize = MapTileSize.Size256;

    public MapTileDownloader(IImageLoader imageLoader)
    {
        _imageLoader = imageLoader;
    }

    /// <summary>
    /// Lowers the zoom one level at a time while width times height of the tile grid exceeds
    /// maxTiles, stopping at zoom 0 even if still over; e.g. a 20x12 grid (240 tiles) with maxTiles
    /// 100 drops a level, which roughly halves each side.
    /// </summary>
    async Task<TileMosaic> IMapTileDownloader.DownloadTiles(Rectangle2 boundary, int zoomLevel, int maxTiles, Tileset tileset, Func<double, Task> incrementProgress)
    {
        while (true)
        {
            var rect = CalculateTileIndexRegion(boundary, zoomLevel, 256);
            if ((rect.Width * rect.Height > maxTiles) && (zoomLevel > 0))
            {
                zoomLevel--;
                continue;
            }
            break;
        }
        return await this.DownloadTiles(boundary, zoomLevel, tileset, incrementProgress);
    }

    public async Task<TileMosaic> DownloadTiles(Rectangle2 boundary, int zoomLevel, Tileset tileset, Func<double, Task> incrementProgress)
    {
        var tileRect = this.CalculateTileIndexRegion(boundary, zoomLevel, 256);
        var xTiles = Enumerable.Range(tileRect.X, tileRect.Width).ToList();
        var yTiles = Enumerable.Range(tileRect.Y, tileRect.Height).ToList();
        // Row-major order (every x for the first y, then the next y); indices also serves as the
        // sort key that restores this order for the results.
        var indices = yTiles.SelectMany(y => xTiles.Select(x => new MapTileIndex(x, y, zoomLevel))).ToList();
        // The top-left and bottom-right tiles give the area actually downloaded, which is snapped
        // outward to whole tiles.
        var firstTile = indices.First();
        var lastTile = indices.Last();
        var client = this.CreateMapsRenderingClient();
        var queue = new ConcurrentQueue<MapTileIndex>(indices);
        var results = new ConcurrentQueue<Tuple<MapTileIndex, Bitmap2>>();
        var exceptions = new List<Exception>();
        using (var cts = new CancellationTokenSource())
        {
            // One worker per logical processor, each pulling indices from the shared queue until
            // it is empty, so faster workers take more tiles.
            var taskCount = Enumerable.Range(0, Environment.ProcessorCount).Select(_ => Task.Run(() =>
            {
                while (true)
                {
                    MapTileIndex tileIndex;
                    if (queue.TryDequeue(out tileIndex))
                    {
                        // Checked after each dequeue so that a worker stops once another worker
                        // has failed.
                        if (cts.Token.IsCancellationRequested)
                        {
                            return;
                        }
                        var p = this.GetMap(tileIndex, client, zoomLevel, tileset, cts.Token);
                        results.Enqueue(new Tuple<MapTileIndex, Bitmap2>(tileIndex, p));
                    }
                    else
                    {
                        break;
                    }
                }
            }).ContinueWith(p =>
            {
                // Runs only for faulted workers: it keeps the first inner exception if that is a
                // TileDownloadException and otherwise the whole AggregateException, then cancels
                // so the other workers exit.
                exceptions.Add((p.Exception.InnerExceptions.First() as TileDownloadException) ?? (Exception)p.Exception);
                cts.Cancel();
            }, TaskContinuationOptions.OnlyOnFaulted)).ToList();
            // Wakes at least every 300 ms, or sooner when all workers finish, and reports the
            // fraction done; e.g. 30 of 120 tiles reports 0.25.
            while (taskCount.Any(p => !p.IsCompleted))
            {
                await Task.WhenAny(Task.WhenAll(taskCount.ToArray()), Task.Delay(300));
                await incrementProgress((double)((float)results.Count / (float)indices.Count));
            }
        }
        if (exceptions.Any())
        {
            throw exceptions.First();
        }
        // Results arrive in completion order, so they are sorted by their position in indices
        // before the bitmaps go to the mosaic with the grid's width and height.
        var r = new TileMosaic(results.OrderBy(p => indices.IndexOf(p.Item1)).ToList().Select(p => p.Item2).ToList(), tileRect.Width, tileRect.Height, this.CreateDownloadedRegion(firstTile, lastTile, 256));
        return r;
    }

    /// <summary>
    /// Maps the tileset enum to an Azure tileset id and throws ArgumentOutOfRangeException for any
    /// other value. A request failure, whether alone or inside an AggregateException that also
    /// holds web errors, becomes a TileDownloadException, which DownloadTiles reports as-is; other
    /// exceptions propagate unchanged.
    /// </summary>
    Bitmap2 GetMap(MapTileIndex tileIndex, MapsRenderingClient client, int zoomLevel, Tileset tileSet, CancellationToken cancellationToken)
    {
        MapTileSetId tilesetId;
        switch (tileSet)
        {
            case Tileset.Imagery:
                tilesetId = MapTileSetId.MicrosoftImagery;
                break;
            case Tileset.Base_Road:
                tilesetId = MapTileSetId.MicrosoftBaseRoad;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(tileSet), tileSet, null);
        }
        var option = new GetMapTileOptions(tilesetId, new MapTileIndex(tileIndex.X, tileIndex.Y, zoomLevel));
        option.MapTileSize = MapTileSize.Size256;
        Response<Stream> response;
        try
        {
            response = client.GetMapTile(option, cancellationToken);
        }
        catch (AggregateException e)
        {
            if (e.InnerExceptions.Any((ex) => ((ex is WebException) || (ex is RequestFailedException))))
            {
                throw new TileDownloadException(new Exception());
            }
            throw;
        }
        catch (RequestFailedException)
        {
            throw new TileDownloadException(new Exception());
        }

        return _imageLoader.Load(response.Value);
    }

    /// <summary>
    /// The north-west corner (min X, max Y) gives the start tile and the south-east corner gives
    /// the end tile, because tile Y grows southward. Both end tiles are included, hence the +1:
    /// tiles 5 to 7 across give a width of 3.
    /// </summary>
    IntRect CalculateTileIndexRegion(Rectangle2 boundary, int zoomLevel, int tileSize)
    {
        var startTile = MapsRenderingClient.PositionToTileXY(new GeoPosition(boundary.GetMinX(), boundary.GetMaxY()), zoomLevel, tileSize);
        var endTile = MapsRenderingClient.PositionToTileXY(new GeoPosition(boundary.GetMaxX(), boundary.GetMinY()), zoomLevel, tileSize);
        return new IntRect(
            startTile.X, startTile.Y, endTile.X - startTile.X + 1, endTile.Y - startTile.Y + 1);
    }

    Rectangle2 CreateDownloadedRegion(MapTileIndex firstTile, MapTileIndex lastTile, int tileSize)
    {
        // The west and north edges come from the first tile and the east and south edges from the
        // last tile, passed as west, south, east, north.
        var firstTileBounds = MapsRenderingClient.TileXYToBoundingBox(firstTile, tileSize);
        var lastTileBounds = MapsRenderingClient.TileXYToBoundingBox(lastTile, tileSize);
        return new Rectangle2(
            firstTileBounds.West, lastTileBounds.South, lastTileBounds.East, firstTileBounds.North);
    }

    /// <summary>
    /// Each DownloadTiles call gets a new client, which all of its workers share. The key is read
    /// from a resource stream and turned into plain text for the credential.
    /// </summary>
    MapsRenderingClient CreateMapsRenderingClient()
    {
        return new MapsRenderingClient(new AzureKeyCredential(SecureStringConverter.ToPlainText(GetAzureMapsKey())));
    }

    static SecureString GetAzureMapsKey()
    {
        return (SecureString)ResourceLoader.CreateReader().RetrieveObject(ResourceLoader.GetResourceStream(), "", null);
    }
}
