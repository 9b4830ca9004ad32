using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using OSGeo.OSR;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 54 (reproject the project): ReprojectionService moves every item of the project from its
    /// system to the chosen one through the program's coordinate system service (on the OSR
    /// stand-in), gives the project the new system and runs it again; choosing the same system does
    /// nothing. The systems are made from their EPSG codes.
    /// </summary>
    public class ReprojectProjectTests
    {
        private static HorizontalCoordinateSystem System(int epsg, HorizontalCoordinateSystemType type)
        {
            var reference = new SpatialReference(string.Empty);
            reference.ImportFromEPSG(epsg);
            reference.ExportToWkt(out string wkt, null);
            return new HorizontalCoordinateSystem(wkt, MeasurementSystem.Metric, epsg, type, "EPSG " + epsg, null, null,
                CoordinateSystemAxisX.Easting, CoordinateSystemAxisY.Northing);
        }

        [Fact]
        public async Task APointGoesFromWgs84ToUtm33NorthAndTheProjectRunsAgain()
        {
            ICoordinateSystemService catalog = new CoordinateSystemCatalog2(Stub<ILinearSolver>.Create());
            var wgs84 = System(4326, HorizontalCoordinateSystemType.Geographic);
            var utm33 = System(32633, HorizontalCoordinateSystemType.Projected);
            var point = new PointSymbolStyle3 { Location = new Vector32(15d, 45d, 100d) };
            var project = new SurveyProject { SurveyPoints = new List<PointSymbolStyle3> { point } };
            var runs = new List<SurveyProject>();
            IReprojectionService service = new ReprojectionService(Stub<IVisibility>.Create(), Stub<IDocumentModel>.Create(), null,
                Stub<IObservableList>.Create(), null, null, Stub<IProjectStorageState>.Create(), catalog,
                Stub<IWorkflowRunner>.Create(("GetSession", _ => project), ("TryRunStepAsync", a => { runs.Add((SurveyProject)a[0]); return Task.FromResult(true); })),
                Stub<IResettable3>.Create(), Stub<IHorizontalSystemProvider>.Create(("GetHorizontalSystem", _ => wgs84)));

            await service.ReprojectAsync(wgs84);
            Assert.Empty(runs);

            await service.ReprojectAsync(utm33);

            // Longitude 15 E is zone 33's central meridian: false easting 500 000 m.
            Assert.Equal(500000d, point.Location.X, 3);
            Assert.Equal(4982950.400d, point.Location.Y, 2);
            Assert.Equal(utm33.Wkt, project.DataWkt);
            Assert.Same(project, Assert.Single(runs));
        }

        [Fact]
        public async Task AWaterAreaOutlineMovesWithTheProject()
        {
            ICoordinateSystemService catalog = new CoordinateSystemCatalog2(Stub<ILinearSolver>.Create());
            var wgs84 = System(4326, HorizontalCoordinateSystemType.Geographic);
            var utm33 = System(32633, HorizontalCoordinateSystemType.Projected);
            var water = new ClipAreaEntity { ClipPolygon = new PathGraph { Vertices = new List<Point2D> { new Point2D(15d, 45d) } }, Level = 100d };
            var project = new SurveyProject { WaterItems = new List<ClipAreaEntity> { water } };
            IReprojectionService service = new ReprojectionService(Stub<IVisibility>.Create(), Stub<IDocumentModel>.Create(), null,
                Stub<IObservableList>.Create(), null, null, Stub<IProjectStorageState>.Create(), catalog,
                Stub<IWorkflowRunner>.Create(("GetSession", _ => project), ("TryRunStepAsync", _ => Task.FromResult(true))),
                Stub<IResettable3>.Create(), Stub<IHorizontalSystemProvider>.Create(("GetHorizontalSystem", _ => wgs84)));

            await service.ReprojectAsync(utm33);

            // The outline's corner goes where a point at the same place goes; the level stays in metres.
            Point2D corner = Assert.Single(water.ClipPolygon.Vertices);
            Assert.Equal(500000d, corner.X, 3);
            Assert.Equal(4982950.400d, corner.Y, 2);
            Assert.Equal(100d, water.Level);
        }
    }
}
