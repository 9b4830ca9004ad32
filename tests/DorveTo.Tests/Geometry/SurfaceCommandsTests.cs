using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 28 (triangulate all): SurveyCommands takes the outline of all points (the hull step's
    /// primary result, which SelectionBuilder rings with GeometryExtensions5.CreateRing; here it is
    /// handed in), and SurfaceBuilder triangulates the survey points inside it into a
    /// surface that becomes an item.
    /// </summary>
    public class SurfaceCommandsTests
    {
        private static (List<Surface2> Made, List<string> Messages) Triangulate(ItemSequence outline, IEnumerable<Vector32> surveyed)
        {
            var points = surveyed.Select(p => (IPropertyProvider)Stub<PointElement>.Create(("GetLocation", _ => p))).ToList();
            var made = new List<Surface2>();
            var messages = new List<string>();
            SurfaceFeatureService commands = new SurveyCommands(
                Stub<IConverterFactory>.Create(("CreateFromFpv", args => { made.Add((Surface2)args[0]); return null; })),
                Stub<IInputModeGuard>.Create(("CanEnterMode", _ => Task.FromResult(true))),
                Stub<IAsyncSolver>.Create(("GetPrimaryResult", _ => outline)),
                null, Stub<IObservableList>.Create(), null, null, null, null, null, null,
                Stub<IFileDialogService>.Create(("RenameAsync", args => { messages.Add((string)args[0]); return Task.CompletedTask; })),
                null, Stub<IItemCollection3>.Create(), null,
                new SurfaceBuilder(Stub<IDataProvider>.Create(("GetEntitiesIn", _ => points))),
                VolumeTests.States(VolumeTests.Tin(0d, 0d), VolumeTests.Tin(0d, 0d)),
                Stub<IProgressDialogService>.Create(("LoadAdditionalContent", _ => Task.FromResult(Stub<IProgressReporter>.Create(
                    ("OnStartAsync", __ => (System.Func<double, Task>)(p => Task.CompletedTask)))))),
                null);

            commands.StartLoadAsync().GetAwaiter().GetResult();
            return (made, messages);
        }

        [Fact]
        public void TriangulatingAllGivesOneSurfaceOverThePointsInsideTheOutline()
        {
            var grid = (from x in Enumerable.Range(0, 3) from y in Enumerable.Range(0, 3) select new Vector32(x, y, x + 10d * y)).ToList();

            // The outline as the hull step makes it of these points, and a point beyond it.
            var (made, messages) = Triangulate(GeometryExtensions5.CreateRing(grid), grid.Append(new Vector32(5d, 5d, 99d)));

            Surface2 surface = Assert.Single(made);
            Assert.Empty(messages);
            Assert.Equal(8, surface.GetFaceTriangles().Count);
            Assert.All(surface.GetPoints(), p => Assert.Equal(p.X + 10d * p.Y, p.Z, 9));
        }

        [Fact]
        public void WithoutAnOutlineTheUserIsToldAndNothingIsMade()
        {
            var (made, messages) = Triangulate(null, new[] { new Vector32(0d, 0d, 0d) });

            Assert.Empty(made);
            Assert.Single(messages);
        }
    }
}
