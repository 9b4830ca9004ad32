using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 22's vertex edit in XY (XYEditingMode, a SurveyPointEditor): the pick ray meets the
    /// horizontal plane at the dragged vertex's height, every selected vertex moves by that same
    /// offset and keeps its own height; a ray parallel to the plane moves nothing. The editor's
    /// screen wiring is left out: the mode's own update rule is called on an instance made
    /// without its constructor.
    /// </summary>
    public class VertexEditTests
    {
        private static IDictionary<int, Vector32> Drag(Measurement2 ray, IReadOnlyList<Vector32> vertices, IReadOnlyList<int> selected, int dragIndex)
        {
            var mode = RuntimeHelpers.GetUninitializedObject(typeof(XYEditingMode));
            var compute = typeof(XYEditingMode).GetMethod("ComputeVertexUpdates", BindingFlags.NonPublic | BindingFlags.Instance);
            return (IDictionary<int, Vector32>)compute.Invoke(mode, new object[] { ray, vertices, selected, dragIndex });
        }

        [Fact]
        public void SelectedVerticesMoveTogetherInXYAndKeepTheirHeights()
        {
            var vertices = new List<Vector32> { new Vector32(0d, 0d, 5d), new Vector32(10d, 0d, 7d), new Vector32(10d, 10d, 9d) };
            var selected = new List<int> { 0, 1 };

            // Straight down through (3, 4): the dragged vertex 0 goes there, vertex 1 follows by
            // (3, 4), vertex 2 is not selected and gets no update.
            var updates = Drag(new Measurement2(new Vector32(3d, 4d, 105d), Direction3D.Create(0d, 0d, -1d)), vertices, selected, 0);

            Assert.Equal(new[] { 0, 1 }, updates.Keys);
            Assert.Equal((3d, 4d, 5d), (updates[0].X, updates[0].Y, updates[0].Z));
            Assert.Equal((13d, 4d, 7d), (updates[1].X, updates[1].Y, updates[1].Z));

            Assert.Null(Drag(new Measurement2(new Vector32(3d, 4d, 105d), Direction3D.UnitX()), vertices, selected, 0));
        }
    }
}
