using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// An item's style changed through ItemFactory (IStyleWriter, job 40) and taken back through the
    /// undo history (ChangeTracker, job 7), joined as SurfaceCommands registers them.
    /// </summary>
    public class ItemStyleUndoTests
    {
        [Fact]
        public void PointColourChangeIsUndoneAndRedone()
        {
            var order = new IdOrderResolver();
            var tracker = new ChangeTracker(order);
            IStyleWriter writer = new ItemFactory(Stub<EdgeColorizer>.Create(), null, null, Stub<IFlushable>.Create(),
                order, null, null, null, null, null, null, tracker, null);
            var point = new PointSymbolItem(new ItemProperty<Color>(PropertyType.SymbolColor, Colors.Black));

            writer.SetPointColor(point, Colors.Red);
            Assert.Equal(Colors.Red, point.GetSymbolColor());

            IObservableList history = tracker;
            history.Undo();
            Assert.Equal(Colors.Black, point.GetSymbolColor());

            history.Redo();
            Assert.Equal(Colors.Red, point.GetSymbolColor());
        }

        [Fact]
        public void TinLineColourTurnsTransparentWhileContourColourIsTransparent()
        {
            var order = new IdOrderResolver();
            IStyleWriter writer = new ItemFactory(Stub<EdgeColorizer>.Create(), Stub<IObjectSource>.Create(("GetPayload", _ => new object())), null,
                Stub<IFlushable>.Create(), order, null, null, null, null, null, null, new ChangeTracker(order), null);
            var clear = Color.FromArgb(0, 0, 0, 0);
            var style = new TinSurfaceStyle(new ItemProperty<Color>(PropertyType.TinLineColor, Colors.Red),
                new ItemProperty<Color>(PropertyType.ContourLineColor, clear));
            style.SetTinFeatures(new System.Collections.Generic.List<IActiveSelectionView>());

            writer.SetArrowColor(style, clear);

            Assert.Equal(clear, style.TinLineColor);
        }
    }
}
