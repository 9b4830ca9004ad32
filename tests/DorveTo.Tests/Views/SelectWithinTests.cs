using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 23 (select within): with boundaries selected, the selection becomes the visible items
    /// inside their outlines.
    /// </summary>
    public class SelectWithinTests
    {
        [Fact]
        public async Task TheSelectionBecomesTheItemsInsideTheSelectedBoundary()
        {
            var outline = new ItemSequence(new[] { new Vector32(0, 0, 0), new Vector32(10, 0, 0), new Vector32(10, 10, 0), new Vector32(0, 10, 0) });
            var boundary = Stub<IStrokeStyleProvider>.Create(("GetStrokeStyle", args => outline));
            var inside = Stub<IPropertyProvider>.Create();
            var searched = new List<ReadOnlyPointList>();
            var items = Stub<IDataProvider>.Create(("GetSelectableIn", args =>
            {
                searched.Add((ReadOnlyPointList)args[0]);
                return new ITreeNode[] { new ItemSelection(inside, null) };
            }));
            IItemCollection3 selection = new SelectionStore(Stub<IDrawingStateSource>.Create(), Stub<IChangeApplier>.Create(), Stub<IObservableList>.Create());
            selection.AddRange(new IPropertyProvider[] { boundary });

            await ((IFlushable3)new FlushCoordinator(selection, items)).FlushAsync();

            Assert.Equal(new[] { inside }, selection.GetBaseItems());
            Assert.Equal(outline.Select(point => new Point2D(point.X, point.Y)), Assert.Single(searched).ToPointList());
        }
    }
}
