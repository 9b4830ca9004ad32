using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The coordinate system catalogue as the program loads it at start (job 54 looks systems up in
    /// it): CoordinateSystemCatalog2 refreshed from the CoordinateSystems.dat that DorveTo.exe carries.
    /// </summary>
    public class CoordinateSystemCatalogTests
    {
        private static ICoordinateSystemService Refreshed()
        {
            var catalog = new CoordinateSystemCatalog2(Stub<ILinearSolver>.Create());
            ((IRefreshable2)catalog).Refresh();
            return catalog;
        }

        [Fact]
        public void TheShippedCatalogueGivesTheSystemsByTheirEpsgCodes()
        {
            ICoordinateSystemService catalog = Refreshed();

            HorizontalCoordinateSystem utm33 = catalog.LookupHorizontalSystem(32633);
            Assert.Equal("WGS 84 / UTM zone 33N", utm33.Name);
            Assert.Equal(HorizontalCoordinateSystemType.Projected, utm33.Type);
            Assert.Equal(MeasurementSystem.Metric, utm33.MeasurementSystem);

            HorizontalCoordinateSystem wgs84 = catalog.GetDefaultHorizontalSystem();
            Assert.Equal(4326, wgs84.Epsg);
            Assert.Equal(HorizontalCoordinateSystemType.Geographic, wgs84.Type);

            Assert.Equal("EGM96 height", catalog.GetVerticalSystemById(5773).Name);
            Assert.Equal(99998, catalog.GetDefaultHorizontalSystemFor(MeasurementSystem.ImperialUS).Epsg);
        }

        [Fact]
        public void AGeographicSystemBecomesTheUtmZoneOfTheCoordinate()
        {
            ICoordinateSystemService catalog = Refreshed();

            // 15 E, 45 N lies in zone 33 of the northern hemisphere.
            HorizontalCoordinateSystem zone = catalog.WithParameters(catalog.GetDefaultHorizontalSystem(), new Point2D(15d, 45d));

            Assert.Equal(32633, zone.Epsg);
        }

        [Fact]
        public void AWktWithoutACodeIsFoundByItsNameAndAnUnknownSystemNotAtAll()
        {
            ICoordinateSystemService catalog = Refreshed();
            string pseudoMercator = catalog.LookupHorizontalSystem(3857).Wkt;
            string withoutCode = pseudoMercator.Substring(0, pseudoMercator.LastIndexOf(",AUTHORITY")) + "]";

            Assert.Equal(3857, catalog.FindHorizontalSystem(withoutCode).Epsg);
            Assert.Null(catalog.LookupHorizontalSystem(2056));
            Assert.Null(catalog.FindHorizontalSystem("PROJCS[\"nowhere\"]"));
        }

        [Fact]
        public void ACopyOfACatalogueSystemIsFoundInASetHoldingTheOriginal()
        {
            HorizontalCoordinateSystem utm33 = Refreshed().LookupHorizontalSystem(32633);
            GeographicBBox area = utm33.UsageArea;
            var copy = new HorizontalCoordinateSystem(utm33.Wkt, utm33.MeasurementSystem, utm33.Epsg, utm33.Type, utm33.Name,
                new GeographicBBox(area.WestLongitude, area.SouthLatitude, area.EastLongitude, area.NorthLatitude),
                utm33.UsageDescription, utm33.AxisX, utm33.AxisY);

            Assert.Equal(utm33, copy);
            Assert.Contains(copy, new HashSet<HorizontalCoordinateSystem> { utm33 });
        }

        [Fact]
        public void AnAreaOfUseReachingPastOurWestEdgeOverlapsOnlyUpToIt()
        {
            // Ours spans 0 to 10 E, the other 5 W to 5 E on the same band: half of ours is shared.
            var ours = new GeographicBBox(Angle.FromDegrees(0d), Angle.FromDegrees(40d), Angle.FromDegrees(10d), Angle.FromDegrees(50d));
            var other = new GeographicBBox(Angle.FromDegrees(-5d), Angle.FromDegrees(40d), Angle.FromDegrees(5d), Angle.FromDegrees(50d));

            GeographicBBox shared = ours.OverlappingBbox(other);

            Assert.Equal(0d, shared.WestLongitude.ToDegrees(), 9);
            Assert.Equal(5d, shared.EastLongitude.ToDegrees(), 9);
            Assert.Equal(0.5d, ours.GetOverlapPercentage(other, false), 9);
        }
    }
}
