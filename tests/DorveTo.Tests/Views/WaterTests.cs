using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Vs.WPF.ViewModel.Water;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 27 (water: draw, level, clip): the water tab starts drawing water, clips it and sets the
    /// water level of the selection.
    /// </summary>
    public class WaterTests
    {
        private readonly AppState _app = new AppState();
        private readonly Water _water = new Water();
        private readonly WaterViewModel _tab;

        public WaterTests()
        {
            _tab = new WaterViewModel(_app, _water);
            _water.Sent.Clear();
        }

        [Fact]
        public void TheUserDrawsClipsAndSetsTheLevel()
        {
            _tab.CreateWaterCommand.Execute(null);
            _tab.SelectedLevel = 12.5;
            _tab.ClipWaterCommand.Execute(null);

            Assert.Equal(new[] { "draw", "level 12.5", "clip" }, _water.Sent);
        }

        [Fact]
        public void TheSelectionsLevelIsShownAndNotSentBack()
        {
            _water.Level.OnNext(3);

            Assert.Equal(3, _tab.SelectedLevel);
            Assert.Empty(_water.Sent);
            Assert.Equal("0.00 m", _tab.DistanceDisplayFormat);
        }

        private sealed class Water : IProgressReporter2
        {
            public readonly List<string> Sent = new List<string>();
            public readonly Subject<double> Level = new Subject<double>();

            public IObservable<double> ObserveProgress() => Level;
            public Task Begin() => Send("draw");
            public Task SetProgress(double progress) => Send("level " + progress);
            public Task Complete() => Send("clip");
            public Task Cancel() => Send("operate");

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
