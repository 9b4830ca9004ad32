using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using OSGeo.OSR;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The reprojection job's point transform: CoordinateSystemTransformer over the OSR stand-in.
    /// </summary>
    public class ReprojectionTests
    {
        private static string Wkt(int epsg)
        {
            var reference = new SpatialReference(string.Empty);
            reference.ImportFromEPSG(epsg);
            reference.ExportToWkt(out string wkt, null);
            return wkt;
        }

        private static CompoundCoordinateSystem System(int epsg, HorizontalCoordinateSystemType type) =>
            new CompoundCoordinateSystem(
                new HorizontalCoordinateSystem(Wkt(epsg), MeasurementSystem.Metric, epsg, type, "EPSG " + epsg, null, null,
                    CoordinateSystemAxisX.Easting, CoordinateSystemAxisY.Northing),
                null);

        [Fact]
        public void PointOnTheCentralMeridianGoesFromWgs84ToUtm33North()
        {
            using (var transformer = new CoordinateSystemTransformer(
                System(4326, HorizontalCoordinateSystemType.Geographic),
                System(32633, HorizontalCoordinateSystemType.Projected)))
            {
                IMeasurementSession session = transformer;
                Assert.True(session.IsAvailable());

                // Longitude 15 E is zone 33's central meridian: false easting 500 000 m; at 45 N the
                // northing is 0.9996 times the meridian arc of 4 984 944.378 m.
                Point2D utm = session.Convert(new Point2D(15d, 45d));
                Assert.Equal(500000d, utm.X, 3);
                Assert.Equal(4982950.400d, utm.Y, 2);
            }
        }

        [Fact]
        public void LocalSystemLeavesPointsAsGiven()
        {
            var local = new CompoundCoordinateSystem(
                new HorizontalCoordinateSystem(null, null, 0, HorizontalCoordinateSystemType.Local, "Local", null, null,
                    CoordinateSystemAxisX.Easting, CoordinateSystemAxisY.Northing),
                null);
            using (var transformer = new CoordinateSystemTransformer(local, System(32633, HorizontalCoordinateSystemType.Projected)))
            {
                IMeasurementSession session = transformer;
                Assert.False(session.IsAvailable());
                Assert.Equal(new Vector32(12d, 34d, 5d), session.Convert(new Vector32(12d, 34d, 5d)));
            }
        }

        [Fact]
        public void AnUnknownSystemGivesNoTransform()
        {
            var unknown = new CompoundCoordinateSystem(
                new HorizontalCoordinateSystem("PROJCS[\"nowhere\"]", MeasurementSystem.Metric, 0, HorizontalCoordinateSystemType.Projected,
                    "Unknown", null, null, CoordinateSystemAxisX.Easting, CoordinateSystemAxisY.Northing),
                null);
            using (var transformer = new CoordinateSystemTransformer(unknown, System(32633, HorizontalCoordinateSystemType.Projected)))
            {
                // The failure is logged, not thrown: the session says it cannot convert.
                Assert.False(((IMeasurementSession)transformer).IsAvailable());
            }
        }
    }
}
