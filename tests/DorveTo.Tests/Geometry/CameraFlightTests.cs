using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Navigation;
using DorveTo.Core.Engine.Domain.Navigation;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 57 (navigation, fly the chosen pattern): CameraController circles the camera about the
    /// point in the middle of the view, a tenth of a turn per unit of the per-tick factor, at its
    /// height and distance, looking at that point.
    /// </summary>
    public class CameraFlightTests
    {
        [Fact]
        public void TheCirclePatternTurnsTheCameraAboutTheViewCentre()
        {
            var pose = new Position(new Vector32(100d, 0d, 50d), Quaternion.Default2);
            var looks = new List<Direction3D>();
            var camera = Stub<Brush3>.Create(("GetPosition", _ => pose), ("GetLocation", _ => pose.Location),
                ("GetRotation", _ => pose.Rotation));
            var map = Stub<IMapController>.Create(("CreatePerspectiveCamera", _ => camera),
                ("SetCameraPosition", a => pose = (Position)a[1]),
                ("GetLookRotation", a => { looks.Add((Direction3D)a[0]); return Quaternion.Default2; }));
            var controller = new CameraController(Stub<IValueConverter2>.Create(), Stub<ISeriesCombiner>.Create(),
                Stub<IItemLookup>.Create(), Stub<ICameraState>.Create(("GetZoom", _ => 2.5d)), Stub<IToggleSetting>.Create(),
                Stub<IBoundsProvider>.Create(), Stub<IItemSelectionState>.Create(("GetPreviousItem", _ => (Vector32?)new Vector32(0d, 0d, 0d))),
                Stub<GizmoFactory>.Create(), Stub<IVisitor>.Create(), map,
                Stub<IStateFactory>.Create(("CreateState", _ => new object())), Stub<IPagedSource>.Create());

            ((IFlightController)controller).SetPattern(FlyPattern.Circle);
            ((IBatchControl)controller).BeginBatch();

            Assert.Equal(0d, pose.Location.X, 6);
            Assert.Equal(100d, pose.Location.Y, 6);
            Assert.Equal(50d, pose.Location.Z, 6);
            Assert.True(looks[looks.Count - 1].Y < 0d && looks[looks.Count - 1].Z < 0d);

            ((IBatchControl)controller).BeginBatch();

            Assert.Equal(-100d, pose.Location.X, 6);
            Assert.Equal(0d, pose.Location.Y, 6);
        }

        [Fact]
        public void AFlightAlongATwoPointRouteMovesToItsEndAndStopsThere()
        {
            var pose = new Position(new Vector32(0d, 0d, 0d), Quaternion.Default2);
            var camera = Stub<Brush3>.Create(("GetPosition", _ => pose), ("GetLocation", _ => pose.Location),
                ("GetRotation", _ => pose.Rotation));
            var map = Stub<IMapController>.Create(("CreatePerspectiveCamera", _ => camera),
                ("SetCameraPosition", a => pose = (Position)a[1]), ("Slerp", a => a[0]));
            var controller = new CameraController(Stub<IValueConverter2>.Create(("Convert", a => a[0])), new IContourService(),
                Stub<IItemLookup>.Create(), Stub<ICameraState>.Create(("GetZoom", _ => 1d)), Stub<IToggleSetting>.Create(),
                Stub<IBoundsProvider>.Create(), Stub<IItemSelectionState>.Create(),
                Stub<GizmoFactory>.Create(), Stub<IVisitor>.Create(), map,
                Stub<IStateFactory>.Create(("CreateState", _ => new object())), Stub<IPagedSource>.Create());
            var route = new List<Position>
            {
                new Position(new Vector32(0d, 0d, 10d), Quaternion.Default2),
                new Position(new Vector32(100d, 0d, 10d), Quaternion.Default2)
            };

            // 40 units a tick along a 100-unit route that does not loop.
            ((IFlightController)controller).SetPath(route, 0, false, 40d);
            var xs = new List<double>();
            for (int tick = 0; tick < 4; tick++)
            {
                ((IBatchControl)controller).BeginBatch();
                xs.Add(pose.Location.X);
            }

            Assert.Equal(new[] { 40d, 80d, 100d, 100d }, xs.Select(x => Math.Round(x, 6)));
        }
    }
}
