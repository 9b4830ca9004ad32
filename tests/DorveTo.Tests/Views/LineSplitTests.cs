using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 23 (split): LineSplittingViewModel marks the vertices of the line, and when a vertex is
    /// picked the open line is cut there into two lines that share it; the tool goes on with the
    /// first piece and the original line is removed.
    /// </summary>
    public class LineSplitTests
    {
        [Fact]
        public void AnOpenLineSplitAtItsSecondVertexBecomesTwoLinesSharingIt()
        {
            var points = new[] { new Vector32(0d, 0d, 0d), new Vector32(1d, 0d, 0d), new Vector32(2d, 0d, 0d), new Vector32(3d, 1d, 0d) };
            var line = StyledLine(points);
            var pieces = new List<IStyledItem>();
            var removed = new List<IPropertyProvider>();
            var markers = new List<IPlottedItem>();
            IReadOnlyList<ISelectableItem> picked = Array.Empty<ISelectableItem>();

            var locator = Stub<IServiceLocator>.Create(typeof(IServiceLocator).GetMethods()
                .Select(m => (m.Name, (Func<object[], object>)(_ => Idle(m.ReturnType)))).ToArray());
            var tool = new LineSplittingViewModel(locator, Stub<GraphicsLayer>.Create(), Stub<EdgeColorizer>.Create(),
                Stub<IDrawingFactory>.Create(
                    ("CreatePoint", _ => { var marker = Stub<IPlottedItem>.Create(); markers.Add(marker); return marker; }),
                    ("CreateLine", _ => Stub<IActiveSelectionView>.Create())),
                Stub<DrawingLayer>.Create(), Stub<ISelectionState>.Create(("GetSelectedList", _ => picked)),
                Stub<IChangeApplier>.Create(), Stub<IItemVisibility>.Create(),
                Stub<IEntityVisitor>.Create(("Remove", a => { removed.Add((IPropertyProvider)a[0]); return null; })),
                Stub<IItemFactory>.Create(("CreateLineStyle", a => { var piece = StyledLine(((ItemList)a[5]).ToArray()); pieces.Add(piece); return piece; })),
                Stub<IItemCollection3>.Create(), Stub<IObservableList>.Create(), line);

            Call(tool, "OnListeningStarted");
            Assert.Equal(4, markers.Count);
            picked = new[] { new ISelectableItem(markers[1], points[1], ColorScheme.Point) };
            Call(tool, "OnSelectionChanged");
            Call(tool, "PublishCurrentSelection");

            Assert.Equal(2, pieces.Count);
            Assert.Equal(points.Take(2), pieces[0].GetStyle());
            Assert.Equal(points.Skip(1), pieces[1].GetStyle());
            Assert.Same(line, Assert.Single(removed));
        }

        private static IStyledItem StyledLine(Vector32[] points) =>
            Stub<IStyledItem>.Create(("GetStyle", _ => new ItemList(points)), ("GetName", _ => "line"));

        private static void Call(object tool, string name) =>
            tool.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, null);

        private static object Idle(Type type) => type.IsInterface
            ? typeof(Stub<>).MakeGenericType(type).GetMethod("Create").Invoke(null, new object[] { Array.Empty<(string, Func<object[], object>)>() })
            : null;
    }
}
