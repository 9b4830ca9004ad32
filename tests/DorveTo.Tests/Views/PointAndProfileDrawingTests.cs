using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 19 (points) and job 37 (profile line): the point tool makes a survey point at each
    /// picked place with the terrain's height there; the profile tool makes a profile item of the
    /// line picked, named by the namer, adds it and turns it on.
    /// </summary>
    public class PointAndProfileDrawingTests
    {
        private readonly MapToolHarness _map = new MapToolHarness();

        [Fact]
        public void EachPickedPlaceBecomesAPointAtTheTerrainsHeight()
        {
            var made = new List<Vector32>();
            // The terrain is 5 m high everywhere; the converter makes no point east of x = 10.
            var terrain = Stub<IMeasurementSource>.Create(("GetCoordinateWithValue", a => new Vector32((double)a[0], (double)a[1], 5d)));
            var converter = Stub<IConverterFactory>.Create(("CreatePoint", a =>
            {
                var point = (Vector32)a[0];
                if (point.X > 10) return null;
                made.Add(point);
                return Stub<PointElement>.Create();
            }));
            var tool = new PointDrawingTool(_map.Locator, converter, Stub<IObservableList>.Create(), Stub<IStyleWriter>.Create(),
                _map.Collection, Stub<IDirtyState>.Create(), Stub<IPagedSource>.Create(("GetItemAt", _ => terrain)));

            _map.Pick(tool, 1, 2, 0);
            _map.Pick(tool, 3, 4, 0);
            _map.Pick(tool, 30, 4, 0);

            Assert.Equal(new[] { new Vector32(1, 2, 5), new Vector32(3, 4, 5) }, made);
            Assert.Equal(2, _map.Added.Count);
        }

        [Fact]
        public void AFinishedLineBecomesANamedProfileThatIsTurnedOn()
        {
            ReadOnlyFrameList line = null;
            string name = null;
            var profile = Stub<IStyledLayer>.Create();
            var enabled = new List<IStyledLayer>();
            var factory = Stub<IItemFactory>.Create(("CreateColorLabel", a => { name = (string)a[0]; line = (ReadOnlyFrameList)a[5]; return profile; }));
            var tool = new ProfileLineDrawingTool(_map.Locator, Stub<DrawingStyle>.Create(), Stub<IDrawingFactory>.Create(),
                Stub<IObjectSource>.Create(("GetPayload", _ => new object())), Stub<GraphicsLayer>.Create(), Stub<IListSelection>.Create(),
                Stub<IProjectItemNamer>.Create(("GetTypeName", a => (ProjectItemType)a[0] == ProjectItemType.Profile ? "Profile" : "?")),
                Stub<IItemProvider>.Create(("SetItemEnabled", a => { if ((bool)a[1]) enabled.Add((IStyledLayer)a[0]); return null; })),
                factory, _map.Collection, Stub<IDirtyState>.Create(), Stub<IPagedSource>.Create(), Stub<IEventStreamProvider>.Create());

            _map.Pick(tool, 0, 0, 0);
            _map.Pick(tool, 10, 0, 0);
            _map.Pick(tool, 10, 10, 0);
            MapToolHarness.Call(tool, "OnDrawingEnded");

            Assert.Equal("Profile", name);
            Assert.Equal(new[] { new Point2D(0, 0), new Point2D(10, 0), new Point2D(10, 10) }, line.Select(p => new Point2D(p.X, p.Y)));
            Assert.Same(profile, Assert.Single(_map.Added));
            Assert.Same(profile, Assert.Single(enabled));
        }
    }
}
