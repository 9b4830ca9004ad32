using System.IO;
using System.Reflection;
using System.Threading;
using Azure;
using Azure.Maps.Rendering;
using DorveTo.Core.Common.Domain.OnlineMapping;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>MapTileDownloader's tile request on a client whose service answers with an error.</summary>
    public class MapTileDownloadTests
    {
        private sealed class RefusingClient : MapsRenderingClient
        {
            public RefusingClient() : base(new AzureKeyCredential("key")) { }

            public override Response<Stream> GetMapTile(GetMapTileOptions options, CancellationToken cancellationToken = default) =>
                throw new RequestFailedException(401, "The key is not valid.");
        }

        [Fact]
        public void AServiceErrorIsATileDownloadError()
        {
            var downloader = new MapTileDownloader(Stub<IImageLoader>.Create());
            MethodInfo getMap = typeof(MapTileDownloader).GetMethod("GetMap", BindingFlags.Instance | BindingFlags.NonPublic);

            var thrown = Assert.Throws<TargetInvocationException>(() => getMap.Invoke(downloader, new object[] { new MapTileIndex(1, 2, 3), new RefusingClient(), 3, Tileset.Imagery, CancellationToken.None }));

            Assert.IsType<TileDownloadException>(thrown.InnerException);
        }
    }
}
