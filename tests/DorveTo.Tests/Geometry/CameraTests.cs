using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The navigation job's camera (SynchronizedSceneProxy hands out PositionOverlay as the
    /// perspective camera): pointed at a target from a position, it looks at it, and the view
    /// volume of the whole screen holds the target.
    /// </summary>
    public class CameraTests
    {
        [Fact]
        public void ACameraPointedAtATargetLooksAtItAndSeesIt()
        {
            var camera = new PositionOverlay(800, 600, (float)(System.Math.PI / 3d), 0.1f, 1000f, new object());
            camera.UpdatePosition(new Vector34(10f, 0f, 0f));
            camera.PointAt(new Vector34(0f, 0f, 0f));

            Vector33 forward = ((IPoint)camera).GetForward();
            Assert.Equal(-1d, forward.X, 4);
            Assert.Equal(0d, forward.Y, 4);
            Assert.Equal(0d, forward.Z, 4);

            TetraFacets frustum = ((IRenderSettings2)camera).GetDefaultPen();
            Assert.Equal(6, frustum.GetFacets().Count);
            Assert.True(GeometryExtensions2.IsPointInside(frustum, new Vector32(0d, 0d, 0d)));
            Assert.True(GeometryExtensions2.IsPointInside(frustum, new Vector32(0d, 0d, 5d)));
            Assert.False(GeometryExtensions2.IsPointInside(frustum, new Vector32(20d, 0d, 0d)));
            Assert.False(GeometryExtensions2.IsPointInside(frustum, new Vector32(0d, 0d, 50d)));
            Assert.False(GeometryExtensions2.IsPointInside(frustum, new Vector32(0d, 50d, 0d)));
        }
    }
}
