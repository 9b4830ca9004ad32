using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CutFillMap;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 36 (cut/fill map): the cut/fill tab sets the colours, the range and the reference state of
    /// the selected cut/fill maps and shows what the selection holds.
    /// </summary>
    public class CutFillMapTests
    {
        private readonly CutFillMaps _maps = new CutFillMaps();
        private readonly Subject<CutFillLegend> _selection = new Subject<CutFillLegend>();
        private readonly CutFillMapViewModel _tab;

        public CutFillMapTests()
        {
            var states = new BehaviorSubject<IReadOnlyList<KeyValuePair<int, string>>>(new[]
            {
                new KeyValuePair<int, string>(1, "Before"), new KeyValuePair<int, string>(2, "After"), new KeyValuePair<int, string>(3, "Design"),
            });
            _tab = new CutFillMapViewModel(new AppState(), _maps, new Selection(_selection), new TerrainStates(states, 2));
            _selection.OnNext(new CutFillLegend
            {
                CutFillColors = CutFillColors.Discrete, MinDifferenceForDisplay = 0.1, Opacity = 5, MaxValueForMinDifferenceForDisplay = 2, ExcludedValue = 1,
            });
        }

        [Fact]
        public void TheUserSetsTheColoursRangeAndReferenceOfTheSelectedMaps()
        {
            _tab.SelectedColor = "Gradient";
            _tab.MinDifferenceForDisplay = 0.5;
            _tab.StretchToForDisplay = 8;
            _tab.SelectedReferenceState = 3;
            _tab.RefreshCutFillMapItemsCommand.Execute(null);

            Assert.Equal(new[] { "colours Gradient", "range 0.5 5", "range 0.5 8", "reference 3", "refresh" }, _maps.Sent);
        }

        [Fact]
        public void TheSelectionIsShownAndNotSentBackAndStretchNeedsAGradient()
        {
            Assert.Equal("Discrete", _tab.SelectedColor);
            Assert.Equal(5, _tab.StretchToForDisplay);
            Assert.Equal("Before", _tab.SelectedReferenceName);
            Assert.Equal(new[] { 1, 3 }, _tab.ReferenceStates.Select(state => state.Item1));
            Assert.True(_tab.IsReferenceStatesEnabled);
            Assert.False(_tab.IsStretchToEnabled);
            Assert.Empty(_maps.Sent);

            _tab.SelectedColor = "Gradient";
            Assert.True(_tab.IsStretchToEnabled);

            _selection.OnNext(null);
            Assert.False(_tab.IsReferenceStatesEnabled);
            Assert.False(_tab.IsStretchToEnabled);
        }

        private sealed class CutFillMaps : CutFillMapFeatureService
        {
            public readonly List<string> Sent = new List<string>();

            public Task SetColorForSelectedCutFillMapItemsAsync(CutFillColors cutFillColors) => Send("colours " + cutFillColors);
            public Task SetMinAndStretchToForSelectedCutFillMapItemsAsync(double min, double stretchTo) => Send($"range {min} {stretchTo}");
            public Task SetReferenceStateForSelectedCutFillMapItemsAsync(int referenceStateId) => Send("reference " + referenceStateId);
            public Task RetryCutFillMapItemsRefreshAsync() => Send("refresh");

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }

        private sealed class Selection : IStatusNotifier
        {
            private readonly IObservable<CutFillLegend> _legends;

            public Selection(IObservable<CutFillLegend> legends) => _legends = legends;

            public IObservable<CutFillLegend> StatusChanges() => _legends;
        }

        private sealed class TerrainStates : ITerrainStateQueries
        {
            public TerrainStates(IObservable<IReadOnlyList<KeyValuePair<int, string>>> items, int current)
            {
                StateItems = items;
                CurrentStateId = Observable.Return(current);
            }

            public IObservable<IReadOnlyList<KeyValuePair<int, string>>> StateItems { get; }
            public IObservable<int> CurrentStateId { get; }
            public IObservable<bool> IsEditing => Observable.Return(true);
            public IObservable<bool> IsReadOnly => Observable.Return(true);
        }
    }
}
