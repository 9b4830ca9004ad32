using System;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Tests.ModelB;
using OSGeo.GDAL;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The info panel of a raster terrain (ItemInfoVisitor on RasterCache's grid) shows the raster's
    /// lowest and highest height.
    /// </summary>
    public class RasterHeightInfoTests
    {
        [Fact]
        public void ARasterTerrainShowsItsLowestAndHighestHeight()
        {
            string path = Path.Combine(Path.GetTempPath(), "dorveto-heights-" + Guid.NewGuid().ToString("N") + ".tif");
            try
            {
                using (Dataset dataset = Gdal.GetDriverByName("GTiff").Create(path, 3, 2, 1, DataType.GDT_Float32, Array.Empty<string>()))
                {
                    dataset.SetGeoTransform(new double[] { 500, 2, 0, 800, 0, -2 });
                    dataset.GetRasterBand(1).WriteRaster(0, 0, 3, 2, new float[] { 10, 11, 12, 13, 14, 18 }, 3, 2, 0, 0);
                    dataset.GetRasterBand(1).ComputeStatistics(false, out _, out _, out _, out _, null, null);
                }

                var visitor = new ItemInfoVisitor(Stub<ICoordinateSystemService>.Create(), null, Stub<IListSelection>.Create(), null,
                    new RasterCache(new CoordinateSystemCatalog2(null)), null, MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric), null, default);
                visitor.Visit(Stub<IScalableItem>.Create(("GetValidatedFileFlag", _ => true), ("GetValidatedFileText", _ => path)));

                var rows = visitor.GetItemInfos();
                Assert.StartsWith("10.", rows.Single(row => row.Header == ItemDisplayInfoResources.MinimumZHeader).Value);
                Assert.StartsWith("18.", rows.Single(row => row.Header == ItemDisplayInfoResources.MaximumZHeader).Value);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
