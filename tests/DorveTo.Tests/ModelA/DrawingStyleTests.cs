using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Engine.Logic.Impl.UserSetting;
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
    }
}
