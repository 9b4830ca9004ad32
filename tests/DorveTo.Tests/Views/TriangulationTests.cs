using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.WPF.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 28 (triangulate all or within the boundary): the toposurface buttons run the survey
    /// commands' triangulation and show the contour intervals in the display units.
    /// </summary>
    public class TriangulationTests
    {
        private readonly AppState _app = new AppState();
        private readonly Surfaces _surfaces = new Surfaces();
        private readonly ToolPermissions _permissions = new ToolPermissions();
        private readonly ToposurfaceViewModel _topo;

        public TriangulationTests()
        {
            _topo = new ToposurfaceViewModel(_app, new Intervals(), _surfaces, _permissions);
        }

        [Fact]
        public void TriangulateRunsWithinTheBoundaryOnlyWhereThatIsAllowed()
        {
            _topo.Triangulate.Execute(null);
            _permissions.Within.OnNext(true);
            _topo.Triangulate.Execute(null);

            Assert.Equal(new[] { "all", "within" }, _surfaces.Sent);
            Assert.Equal(_topo.TriangulateButtonHeaders.First(), _topo.TriangulateButtonHeader);
        }

        [Fact]
        public void TheButtonsFollowTheSurveyAndTheIntervalsTheDisplayUnits()
        {
            _surfaces.Tiles.OnNext(true);
            _surfaces.Groups.OnNext(true);
            Assert.True(_topo.AllowsTriangulation);
            Assert.True(_topo.AllowsCreatingContours);
            Assert.Equal(new[] { 1d }, _topo.ContourIntervalDistancesForDisplay);

            _app.Units.OnNext(MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialUS));

            Assert.Equal(new[] { 3d }, _topo.ContourIntervalDistancesForDisplay);
        }

        private sealed class Intervals : ILengthConverter
        {
            public Task<IReadOnlyList<double>> ConvertLengthsAsync(LengthUnit? unit) =>
                Task.FromResult<IReadOnlyList<double>>(new[] { unit == LengthUnit.Meter ? 1d : 3d });
        }

        private sealed class Surfaces : SurfaceFeatureService
        {
            public readonly List<string> Sent = new List<string>();
            public readonly Subject<bool> Tiles = new Subject<bool>();
            public readonly Subject<bool> Groups = new Subject<bool>();

            public IObservable<bool> ObserveTileStatus() => Tiles;
            public IObservable<bool> ObserveGroupStatus() => Groups;
            public Task StartLoadAsync() => Send("all");
            public Task TriangulateWithinBoundaryAsync() => Send("within");
            public Task RefreshAsync() => Send("refresh");
            public Task ClearAsync() => Send("clear");
            public Task RebuildAsync() => Send("rebuild");

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
