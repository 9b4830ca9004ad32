using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Vs.Engine.Feature.Contract.Transform;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Densify and simplify (job 19's edit commands in ShapeEditor): the selected polyline gets its
    /// new vertices through the style writer.
    /// </summary>
    public class ShapeEditorTests
    {
        private readonly TaskCompletionSource<ItemList> _written = new TaskCompletionSource<ItemList>();

        [Fact]
        public async Task PolylineIsDensifiedOnTheTerrain()
        {
            var line = new ItemList(new[] { new Vector32(0, 0, 0), new Vector32(10, 0, 0) });

            await Editor(line).SetTopAsync(2.5);

            var points = await _written.Task;
            Assert.Equal(new[] { 0, 2.5, 5, 7.5, 10 }, points.Select(point => point.X));
            Assert.All(points, point => Assert.Equal(3, point.Z));
        }

        [Fact]
        public async Task PolylineIsSimplifiedWithinTheTolerance()
        {
            var zigzag = Enumerable.Range(0, 21).Select(i => new Vector32(i, i % 2 == 0 ? 0 : 0.01, 0));
            var line = new ItemList(zigzag);

            await Editor(line).SimplifyAsync(SimplifyType.SimplifyIn2D, 1);

            var points = await _written.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.True(points.Count < line.Count);
            Assert.Equal(line[0], points[0]);
        }

        [Fact]
        public async Task TwoOpenLinesAreBridgedIntoOneBoundary()
        {
            var south = new ItemList(new[] { new Vector32(0, 0, 1), new Vector32(10, 0, 1) });
            var north = new ItemList(new[] { new Vector32(10, 10, 1), new Vector32(0, 10, 1) });
            IReadOnlyCollection<IPropertyProvider> lines = new List<IPropertyProvider>
            {
                Stub<IStyledItem>.Create(("GetStyle", args => south)),
                Stub<IStyledItem>.Create(("GetStyle", args => north)),
            };
            ItemSequence boundary = null;
            var factory = Stub<IItemFactory>.Create(("CreateExtendedLineStyle", args => { boundary = (ItemSequence)args[5]; return null; }));
            var selection = Stub<IItemCollection3>.Create(("GetBaseItems", args => lines));
            var editor = new ShapeEditor(null, null, null, Stub<IFileDialogService>.Create(), null, Stub<IObservableList>.Create(), null, factory, null,
                Stub<IEntityVisitor>.Create(), selection, null, Stub<IDocumentModel>.Create(), null);

            await editor.ConvertToBoundaryAsync();

            Assert.NotNull(boundary);
            Assert.Equal(4, boundary.Select(point => (point.X, point.Y)).Distinct().Count());
        }

        private ISurfaceSimplifier Editor(ItemList line)
        {
            var polyline = Stub<IStyledItem>.Create(("GetStyle", args => line));
            var selection = Stub<IItemCollection3>.Create(
                ("GetItems", args => new List<ITreeNode> { Stub<ITreeNode>.Create(("get_SelectedItem", a => polyline)) }));
            var units = Stub<IUnitSettings2>.Create(("LengthToCore", args => args[0]), ("AreaToCore", args => args[0]));
            var terrain = Stub<IMeasurementSource>.Create(("ComputeRangeValue", args => 3d));
            var surfaces = Stub<IPagedSource>.Create(("GetItemAt", args => terrain));
            var progress = Stub<IProgressReporter>.Create(("OnStartAsync", args => (Func<double, Task>)(p => Task.CompletedTask)));
            var dialogs = Stub<IProgressDialogService>.Create(("LoadAdditionalContent", args => Task.FromResult(progress)));
            var writer = Stub<IStyleWriter>.Create(("SetLineGeometry", args => { _written.TrySetResult((ItemList)args[1]); return null; }));

            return new ShapeEditor(units, surfaces, null, null, null, Stub<IObservableList>.Create(), dialogs, null, writer, null, selection, null,
                Stub<IDocumentModel>.Create(), null);
        }
    }
}
