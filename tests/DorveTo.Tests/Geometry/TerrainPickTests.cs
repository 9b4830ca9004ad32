using DorveTo.Tests.ImportExport;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Picking the terrain under the cursor: TerrainTileLayer follows a view ray down to the ground.
    /// </summary>
    public class TerrainPickTests
    {
        [Fact]
        public void RayMeetsTheGroundWhereItFirstPassesBelowIt()
        {
            // A ground at height 10 that rises to 30 from x = 25 on.
            IPagedSource terrain = Fake<IPagedSource>.Make(("GetPage", a =>
            {
                var p = (Point2D)a[0];
                return new Vector32(p.X, p.Y, p.X >= 25 ? 30d : 10d);
            }));
            IConverterResolver layer = new TerrainTileLayer(terrain,
                Fake<IDocumentModel>.Make(("ElevationCeiling", a => 100d), ("ElevationFloor", a => 0d)));

            // Down at 45 degrees from height 50: the flat ground alone would be met at x = 40, the
            // rise stops the ray at x = 25.
            Vector32? hit = layer.Resolve(new Measurement2(new Vector32(0, 0, 50), Direction3D.Create(1, 0, -1)));

            Assert.True(hit.HasValue);
            Assert.Equal(25d, hit.Value.X, 3);
            Assert.Equal(30d, hit.Value.Z, 6);
            // A ray that climbs never reaches the ground.
            Assert.Null(layer.Resolve(new Measurement2(new Vector32(0, 0, 50), Direction3D.Create(1, 0, 1))));
        }
    }
}
