using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// Job 20 (boundary polygon): BoundaryDrawingTool takes each picked point through the point
    /// cache, and when the drawing ends the closed ring goes to the converter and the made
    /// boundary into the item collection.
    /// </summary>
    public class BoundaryDrawingTests
    {
        [Fact]
        public void FourPickedPointsMakeOneBoundaryThroughTheirRing()
        {
            Vector32? cursor = null;
            var rings = new List<ItemSequence>();
            var added = new List<IPropertyProvider>();
            var boundary = Stub<IStrokeStyleProvider>.Create();
            var stubs = new Dictionary<Type, object>
            {
                [typeof(ISelectionState)] = Stub<ISelectionState>.Create(("GetSelectedKfl", _ => cursor)),
                [typeof(IItemCollection3)] = Stub<IItemCollection3>.Create(("AddRange", a => { added.AddRange((IEnumerable<IPropertyProvider>)a[0]); return null; })),
            };
            var locator = Stub<IServiceLocator>.Create(typeof(IServiceLocator).GetMethods()
                .Select(m => (m.Name, (Func<object[], object>)(_ => Idle(stubs, m.ReturnType)))).ToArray());
            // The point cache gives each picked plan position a height of 5.
            var cache = Stub<IMeasurementSource>.Create(("GetCoordinateWithValue", a => a.Length == 1
                ? new Vector32(((Point2D)a[0]).X, ((Point2D)a[0]).Y, 5d)
                : new Vector32((double)a[0], (double)a[1], 5d)));

            var tool = new BoundaryDrawingTool(
                Stub<ICurrentValueSource>.Create(), locator, Stub<IUnitSettings2>.Create(), Stub<ISnapCalculator>.Create(),
                Stub<IConverterFactory>.Create(("CreateFromMde", a => { rings.Add((ItemSequence)a[0]); return boundary; })),
                Stub<DrawingStyle>.Create(), Stub<IObjectSource>.Create(("GetPayload", _ => new object())),
                Stub<IPathPlanner>.Create(), Stub<ILineDrawingState>.Create(), Stub<IObservableList>.Create(),
                Stub<IStyleWriter>.Create(), Stub<IDirtyState>.Create(),
                Stub<IPagedSource>.Create(("GetItemAt", _ => cache)), Stub<IToastPresenter>.Create());

            foreach (var point in new[] { (0d, 0d), (4d, 0d), (4d, 3d), (0d, 3d) })
            {
                cursor = new Vector32(point.Item1, point.Item2, 0d);
                Call(tool, "RefreshLocation");
                Call(tool, "PublishCurrentSelection");
            }
            Call(tool, "OnDrawingEnded");

            Assert.Same(boundary, Assert.Single(added));
            var ring = Assert.Single(rings);
            Assert.Contains(new Vector32(4d, 3d, 5d), ring);
            Assert.Equal(4, ring.Distinct().Count());
        }

        [Fact]
        public async Task LeavingAHalfDrawnCircleAsksFirst()
        {
            var asked = 0;
            var stubs = new Dictionary<Type, object>
            {
                [typeof(ISelectionState)] = Stub<ISelectionState>.Create(("GetSelectedKfl", _ => new Vector32(0d, 0d, 0d))),
                [typeof(IFileDialogService)] = Stub<IFileDialogService>.Create(("ExistsAsync", _ => { asked++; return Task.FromResult(false); })),
            };
            var locator = Stub<IServiceLocator>.Create(typeof(IServiceLocator).GetMethods()
                .Select(m => (m.Name, (Func<object[], object>)(_ => Idle(stubs, m.ReturnType)))).ToArray());
            var tool = new BoundaryCircleDrawingTool(locator, Stub<ElevationGrid2>.Create(), Stub<IUnitSettings2>.Create(), Stub<ISnapCalculator>.Create(),
                Stub<IConverterFactory>.Create(), Stub<DrawingStyle>.Create(), Stub<EdgeColorizer>.Create(), Stub<ISelectionState>.Create(),
                Stub<ILineDrawingState>.Create(), Stub<IDirtyState>.Create(), Stub<IPagedSource>.Create());

            // The first click fixes the circle's start; leaving then asks, and the answer no keeps the tool.
            Call(tool, "RefreshLocation");
            Call(tool, "PublishCurrentSelection");

            Assert.False(await ((IInputController)tool).ConfirmAsync());
            Assert.Equal(1, asked);
        }

        [Fact]
        public void LeavingTheCircleToolTakesItsPreviewOffTheMap()
        {
            Vector32? cursor = new Vector32(0d, 0d, 0d);
            var shown = new List<object>();
            var removed = new List<object>();
            var stubs = new Dictionary<Type, object>
            {
                [typeof(ISelectionState)] = Stub<ISelectionState>.Create(("GetSelectedKfl", _ => cursor)),
                [typeof(IDrawingFactory)] = Stub<IDrawingFactory>.Create(
                    ("CreateLine", _ => { shown.Add(Stub<IActiveSelectionView>.Create()); return shown[^1]; }),
                    ("CreateText", _ => { shown.Add(Stub<ChildItem>.Create()); return shown[^1]; })),
                [typeof(GraphicsLayer)] = Stub<GraphicsLayer>.Create(("Visit", a => { removed.Add(a[0]); return null; })),
            };
            var locator = Stub<IServiceLocator>.Create(typeof(IServiceLocator).GetMethods()
                .Select(m => (m.Name, (Func<object[], object>)(_ => Idle(stubs, m.ReturnType)))).ToArray());
            var tool = new BoundaryCircleDrawingTool(locator, Stub<ElevationGrid2>.Create(), Stub<IUnitSettings2>.Create(), Stub<ISnapCalculator>.Create(),
                Stub<IConverterFactory>.Create(), Stub<DrawingStyle>.Create(), Stub<EdgeColorizer>.Create(),
                Stub<ISelectionState>.Create(("FindSelectedItem", a => new Vector32(((Point2D)a[0]).X, ((Point2D)a[0]).Y, 0d))),
                Stub<ILineDrawingState>.Create(("IsSnapping", _ => true)), Stub<IDirtyState>.Create(), Stub<IPagedSource>.Create());

            // With length snapping on, a started circle shows its outline, its radius and the radius's length.
            Call(tool, "RefreshLocation");
            Call(tool, "PublishCurrentSelection");
            cursor = new Vector32(4d, 0d, 0d);
            Call(tool, "RefreshLocation");
            Call(tool, "UpdatePreview");
            ((IInputController)tool).Deactivate();

            Assert.Equal(3, shown.Count);
            Assert.All(shown, item => Assert.Contains(item, removed));
        }

        [Fact]
        public void AnArcPassesThroughTheBulgePointPicked()
        {
            Vector32? cursor = null;
            var arcs = new List<ItemList>();
            var stubs = new Dictionary<Type, object>
            {
                [typeof(ISelectionState)] = Stub<ISelectionState>.Create(("GetSelectedKfl", _ => cursor)),
            };
            var locator = Stub<IServiceLocator>.Create(typeof(IServiceLocator).GetMethods()
                .Select(m => (m.Name, (Func<object[], object>)(_ => Idle(stubs, m.ReturnType)))).ToArray());
            var heights = Stub<IMeasurementSource>.Create(("GetCoordinateWithValue", a => new Vector32(((Point2D)a[0]).X, ((Point2D)a[0]).Y, 0d)));
            var tool = new ArcDrawingTool(locator, Stub<IConverterFactory>.Create(("CreateFromHpu", a => { arcs.Add((ItemList)a[0]); return null; })),
                Stub<DrawingStyle>.Create(), Stub<IDrawingFactory>.Create(), Stub<EdgeColorizer>.Create(), Stub<ISelectionState>.Create(),
                Stub<GraphicsLayer>.Create(), Stub<IStyleWriter>.Create(), Stub<IObservableList>.Create(), Stub<IDirtyState>.Create(),
                Stub<IPagedSource>.Create(("GetItemAt", _ => heights)));

            // The tool follows the cursor as it does once started. Start (0,0), end (2,0), then the
            // bulge picked at (1,-1): the half circle below the chord.
            typeof(SurveyMapViewModelBase).GetMethod("Subscribe", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, null);
            foreach (var point in new[] { (0d, 0d), (2d, 0d), (1d, -1d) })
            {
                cursor = new Vector32(point.Item1, point.Item2, 0d);
                Call(tool, "RefreshLocation");
                Call(tool, "PublishCurrentSelection");
            }

            Assert.Contains(Assert.Single(arcs), p => Math.Abs(p.X - 1d) < 1e-6 && Math.Abs(p.Y + 1d) < 1e-6);
        }

        private static void Call(object tool, string name) =>
            tool.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, null);

        private static object Idle(Dictionary<Type, object> stubs, Type type)
        {
            if (!stubs.TryGetValue(type, out var stub) && type.IsInterface)
            {
                stub = typeof(Stub<>).MakeGenericType(type).GetMethod("Create")
                    .Invoke(null, new object[] { Array.Empty<(string, Func<object[], object>)>() });
                stubs[type] = stub;
            }

            return stub;
        }
    }
}
