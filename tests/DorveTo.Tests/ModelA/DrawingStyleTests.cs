using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Engine.Logic.Impl.UserSetting;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.ModelA
{
    /// <summary>
    /// The drawing styles (job 40): DrawingStylingSettingService shows each style's default until a
    /// value is stored, writes a new style to the setting store and follows what the store holds.
    /// </summary>
    public class DrawingStyleTests
    {
        /// <summary>A setting store that keeps each drawing setting as its latest value.</summary>
        private sealed class Store : EventBus
        {
            public readonly Dictionary<DrawingSettingKey, object> Settings = new Dictionary<DrawingSettingKey, object>();

            public IObservable<TValue> Cache<TValue>(DrawingSettingKey key, TValue defaultValue)
            {
                if (!Settings.TryGetValue(key, out object subject))
                {
                    subject = new BehaviorSubject<TValue>(defaultValue);
                    Settings.Add(key, subject);
                }
                return (IObservable<TValue>)subject;
            }

            public void SetCache<TValue>(DrawingSettingKey key, TValue value) => ((BehaviorSubject<TValue>)Settings[key]).OnNext(value);

            public void SetCache(DrawingSettingKey key, string value) => throw new NotSupportedException();
            public void SetCache<TValue>(SecondarySetting key, TValue value) => throw new NotSupportedException();
            public void SetCache(SecondarySetting key, string value) => throw new NotSupportedException();
            public IObservable<TValue> Cache<TValue>(SecondarySetting key, TValue defaultValue) => throw new NotSupportedException();
            public Task RefreshAsync() => Task.CompletedTask;
        }

        [Fact]
        public void StylesStartAtTheirDefaultsAndFollowTheStoredSetting()
        {
            var store = new Store();
            DrawingStyle style = new DrawingStylingSettingService(store);

            // Survey objects are yellow, contours black, surfaces show their TIN but no contours.
            Assert.Equal(Colors.Yellow, style.PolylineColor);
            Assert.Equal(Colors.Black, style.ContourLineColor);
            Assert.True(style.ShowSurfaceTin);
            Assert.False(style.ShowSurfaceContours);
            Assert.Equal(1d, style.ContourInterval);

            style.SetPolylineColor(Colors.Red);
            style.SetShowSurfaceContours(true);

            Assert.Equal(Colors.Red, style.PolylineColor);
            Assert.True(style.ShowSurfaceContours);
            // Only the polyline colour changed: points keep the survey-object colour.
            Assert.Equal(Colors.Yellow, style.PointSymbolColor);
        }

        [Fact]
        public async Task SurfaceColoursPickedForASelectedSurfaceBecomeTheDefaults()
        {
            DrawingStyle defaults = new DrawingStylingSettingService(new Store());
            var surface = new TinSurfaceStyle(new ItemProperty<Color>(PropertyType.TinLineColor, Colors.Yellow),
                new ItemProperty<Color>(PropertyType.ContourLineColor, Colors.Black));
            surface.SetTinFeatures(new List<IActiveSelectionView>());
            surface.SetContourFeatures(new List<IActiveSelectionView>());
            IDrawingStyleEditor editor = Editor(defaults, surface);

            // The styling tab sends the TIN line colour through SetLabelColor, the contour line colour through SetHaloColor.
            await editor.SetLabelColor(Colors.Red);
            await editor.SetHaloColor(Colors.Blue);

            Assert.Equal((Colors.Red, Colors.Blue), (surface.TinLineColor, surface.ContourLineColor));
            Assert.Equal((Colors.Red, Colors.Blue), (defaults.TinLineColor, defaults.ContourLineColor));
        }

        [Fact]
        public async Task PointAndLineColoursPickedForTheSelectionBecomeTheDefaults()
        {
            DrawingStyle defaults = new DrawingStylingSettingService(new Store());
            var point = new PointSymbolItem(new ItemProperty<Color>(PropertyType.SymbolColor, Colors.Yellow));
            var line = new PolylineProperties(new ItemProperty<Color>(PropertyType.LineColor, Colors.Yellow));
            IDrawingStyleEditor editor = Editor(defaults, point, line);

            // The styling tab sends the line colour through SetStrokeColor, the point colour through UpdateBaseFillColorAsync.
            await editor.SetStrokeColor(Colors.Red);
            await editor.UpdateBaseFillColorAsync(Colors.Blue);

            Assert.Equal((Colors.Blue, Colors.Red), (point.GetSymbolColor(), line.GetColor()));
            Assert.Equal((Colors.Blue, Colors.Red), (defaults.PointSymbolColor, defaults.PolylineColor));
        }

        /// <summary>The styling tab's editor over the given selection, restyling it through ItemFactory.</summary>
        private static IDrawingStyleEditor Editor(DrawingStyle defaults, params IPropertyProvider[] selected)
        {
            var order = new IdOrderResolver();
            IStyleWriter writer = new ItemFactory(Stub<EdgeColorizer>.Create(), Stub<IObjectSource>.Create(("GetPayload", _ => new object())), null,
                Stub<IFlushable>.Create(), order, null, null, null, null, null, null, new ChangeTracker(order), null);
            var nodes = System.Array.ConvertAll(selected, item => Stub<ITreeNode>.Create(("get_SelectedItem", _ => item)));
            return new SymbolStyleSynchronizer(null, defaults, Stub<IObservableList>.Create(), writer, Stub<IItemCollection3>.Create(("GetItems", _ => nodes)));
        }
    }
}
