using Xunit;

namespace DorveTo.Tests.Wiring
{
    /// <summary>
    /// Navigation rests on the viewport's input state: what the camera reads in a tick is what
    /// happened since the previous one (pressed, released, held, wheel notches, pointer).
    /// </summary>
    public class PositionTrackerTests
    {
        [Fact]
        public void EachTickSeesThePressesReleasesAndWheelSinceThePreviousOne()
        {
            var tracker = new PositionTracker();
            GridLayerTarget input = tracker;
            ICameraState state = tracker;
            IStartable3 tick = tracker;

            input.SetOffset(800d, 600d);
            input.AddSource(InputAction.Left);
            input.AddSource(InputAction.Left);
            input.SetZoomLevel(240);
            input.SetZoomLevel(60);
            input.SetOverlayParams(new Point2D(200d, 150d));
            tick.Start();

            Assert.True(state.Contains(InputAction.MoveLeft));
            Assert.True(state.Intersects(InputAction.MoveLeft));
            Assert.False(state.Overlaps(InputAction.MoveLeft));
            Assert.Equal(2, state.GetLevel());
            Assert.Equal(new Point2D(0.25d, 0.25d), state.Transform(state.GetOrigin()));

            input.SetZoomLevel(60);
            tick.Start();
            Assert.False(state.Contains(InputAction.MoveLeft));
            Assert.True(state.Intersects(InputAction.MoveLeft));
            Assert.Equal(1, state.GetLevel());

            // Losing the keyboard releases what is held, and the tick reports the input as cut off.
            input.Activate();
            tick.Start();
            Assert.True(state.Overlaps(InputAction.MoveLeft));
            Assert.False(state.Intersects(InputAction.MoveLeft));
            Assert.True(state.IsLocked());
        }
    }
}
