// Stand-in for Azure.Maps.Rendering, the client of the Azure Maps tile service, which no registry
// serves. The service is an outside server, so this is a plain stand-in that reaches no host: each
// tile request fails as the real client does when the service can't be reached, with an
// AggregateException of Azure.Core's RequestFailedException (the retry policy giving up). The
// tile arithmetic (a position to its tile, a tile to its bounds) is done for real, on the Web
// Mercator grid of square tiles, 2^zoom to a side.
using System;
using System.IO;
using System.Threading;
using Azure.Core.GeoJson;

namespace Azure.Maps.Rendering
{
    public class MapsRenderingClient
    {
        const double MaxLatitude = 85.05112878;

        public MapsRenderingClient(AzureKeyCredential credential)
        {
            if (credential == null)
            {
                throw new ArgumentNullException(nameof(credential));
            }
        }

        public virtual Response<Stream> GetMapTile(GetMapTileOptions options, CancellationToken cancellationToken = default)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            cancellationToken.ThrowIfCancellationRequested();
            var index = options.MapTileIndex;
            throw new AggregateException(
                "Retry failed: the map tile service is not reachable from this stand-in.",
                new RequestFailedException("Tile " + options.MapTileSetId + " " + index.Z + "/" + index.X + "/" + index.Y + " was not fetched: no host is reached."));
        }

        public static MapTileIndex PositionToTileXY(GeoPosition position, int zoom, int tileSize)
        {
            double latitude = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, position.Latitude));
            double longitude = Math.Max(-180, Math.Min(180, position.Longitude));
            double x = (longitude + 180) / 360;
            double sinLatitude = Math.Sin(latitude * Math.PI / 180);
            double y = 0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI);
            double mapSize = (double)tileSize * (1L << zoom);
            double pixelX = Math.Max(0, Math.Min(mapSize - 1, x * mapSize + 0.5));
            double pixelY = Math.Max(0, Math.Min(mapSize - 1, y * mapSize + 0.5));
            return new MapTileIndex((int)Math.Floor(pixelX / tileSize), (int)Math.Floor(pixelY / tileSize), zoom);
        }

        public static GeoBoundingBox TileXYToBoundingBox(MapTileIndex tile, int tileSize)
        {
            double tiles = 1L << tile.Z;
            double west = tile.X / tiles * 360 - 180;
            double east = (tile.X + 1) / tiles * 360 - 180;
            return new GeoBoundingBox(west, Latitude(tile.Y + 1, tiles), east, Latitude(tile.Y, tiles));
        }

        static double Latitude(int tileY, double tiles)
        {
            return Math.Atan(Math.Sinh(Math.PI * (1 - 2 * tileY / tiles))) * 180 / Math.PI;
        }
    }

    public class MapTileIndex
    {
        public MapTileIndex(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public int X { get; }
        public int Y { get; }
        public int Z { get; }
    }

    public enum MapTileSize
    {
        Size256
    }

    public enum MapTileSetId
    {
        MicrosoftImagery,
        MicrosoftBaseRoad
    }

    public class GetMapTileOptions
    {
        public GetMapTileOptions(MapTileSetId mapTileSetId, MapTileIndex mapTileIndex)
        {
            MapTileSetId = mapTileSetId;
            MapTileIndex = mapTileIndex;
        }

        public MapTileSetId MapTileSetId { get; }
        public MapTileIndex MapTileIndex { get; }
        public MapTileSize MapTileSize { get; set; }
    }
}
