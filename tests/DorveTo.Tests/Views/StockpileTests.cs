using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 35 (stockpiles): the stockpile tab sets the material and the reference terrain state of
    /// the selected stockpiles and shows what the selection holds.
    /// </summary>
    public class StockpileTests
    {
        private readonly Selection _selection = new Selection();
        private readonly TerrainStates _states = new TerrainStates();
        private readonly Stockpiles _stockpiles = new Stockpiles();
        private readonly StockpileViewModel _tab;

        public StockpileTests()
        {
            var components = new ObservableToggle();
            _tab = new StockpileViewModel(new AppState(), _stockpiles, _selection, _states, new Materials(),
                new ProjectViewComponentsViewModel(new AppState(), components, components));
            _states.Items.OnNext(new[] { Pair(1, "Survey May"), Pair(2, "Survey June"), Pair(3, "Design") });
            _states.Current.OnNext(2);
            _selection.OnlyStockpiles.OnNext(true);
        }

        [Fact]
        public void TheUserSetsTheMaterialAndReferenceOfTheSelectedStockpiles()
        {
            _tab.SelectionMaterialId = 7;
            _tab.SelectedReferenceState = 3;

            Assert.Equal(new[] { "material 7", "reference 3" }, _stockpiles.Sent);
            Assert.Equal(7, _tab.ActiveMaterialId);
            Assert.Equal("Gravel", _tab.SelectedMaterialName);
            Assert.Equal("Design", _tab.SelectedReferenceName);
        }

        [Fact]
        public void TheSelectionsValuesAreShownAndNotSentBackAndMixedOnesShowNone()
        {
            _selection.Material.OnNext(Tuple.Create<int?, bool>(7, false));
            _selection.Reference.OnNext(Tuple.Create<int?, bool>(1, false));
            Assert.Equal(7, _tab.SelectionMaterialId);
            Assert.Equal(1, _tab.SelectedReferenceState);

            _selection.Material.OnNext(Tuple.Create<int?, bool>(7, true));
            _selection.Reference.OnNext(Tuple.Create<int?, bool>(1, true));
            Assert.Null(_tab.SelectionMaterialId);
            Assert.Equal(-1, _tab.SelectedReferenceState);
            Assert.Empty(_stockpiles.Sent);
        }

        [Fact]
        public void TheReferenceIsAnotherStateAndOnlyForStockpilesWithoutATinReference()
        {
            Assert.Equal(new[] { 1, 3 }, _tab.ReferenceStates.Select(state => state.Item1));
            Assert.True(_tab.IsReferenceStatesEnabled);

            _selection.TinReference.OnNext(Tuple.Create<bool?, bool>(true, false));
            Assert.False(_tab.IsReferenceStatesEnabled);

            _selection.TinReference.OnNext(Tuple.Create<bool?, bool>(false, false));
            _selection.OnlyStockpiles.OnNext(false);
            Assert.False(_tab.IsReferenceStatesEnabled);
        }

        private static KeyValuePair<int, string> Pair(int id, string name) => new KeyValuePair<int, string>(id, name);

        private sealed class Stockpiles : StockpileFeatureService
        {
            public readonly List<string> Sent = new List<string>();

            public Task SetStockpileMaterial(int materialId) => Send("material " + materialId);

            public Task SetReferenceTerrainStateIdOnSelectedStockpileItems(int referenceStateId) => Send("reference " + referenceStateId);

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }

        private sealed class Selection : IFlagObservables
        {
            public readonly Subject<bool> OnlyStockpiles = new Subject<bool>();
            public readonly Subject<Tuple<int?, bool>> Material = new Subject<Tuple<int?, bool>>();
            public readonly Subject<Tuple<bool?, bool>> TinReference = new Subject<Tuple<bool?, bool>>();
            public readonly Subject<Tuple<int?, bool>> Reference = new Subject<Tuple<int?, bool>>();

            public IObservable<bool> ObserveFlag() => OnlyStockpiles;
            public IObservable<Tuple<int?, bool>> ObserveNullableIndex() => Material;
            public IObservable<Tuple<bool?, bool>> ObserveNullableFlag() => TinReference;
            public IObservable<Tuple<int?, bool>> ObserveSecondaryIndex() => Reference;
        }

        private sealed class TerrainStates : ITerrainStateQueries
        {
            public readonly BehaviorSubject<IReadOnlyList<KeyValuePair<int, string>>> Items =
                new BehaviorSubject<IReadOnlyList<KeyValuePair<int, string>>>(new KeyValuePair<int, string>[0]);
            public readonly BehaviorSubject<int> Current = new BehaviorSubject<int>(0);

            public IObservable<IReadOnlyList<KeyValuePair<int, string>>> StateItems => Items;
            public IObservable<int> CurrentStateId => Current;
            public IObservable<bool> IsEditing => Observable.Return(true);
            public IObservable<bool> IsReadOnly => Observable.Return(true);
        }

        private sealed class Materials : IStyleStreams
        {
            public IObservable<IReadOnlyList<KeyValuePair<int, string>>> LabelsStream() =>
                Observable.Return<IReadOnlyList<KeyValuePair<int, string>>>(new[] { Pair(7, "Gravel"), Pair(8, "Sand") });
            public IObservable<IReadOnlyList<KeyValuePair<int, Material>>> MaterialsStream() =>
                Observable.Never<IReadOnlyList<KeyValuePair<int, Material>>>();
            public IObservable<int> CountStream() => Observable.Return(8);
            public IObservable<Color> ColorStream() => Observable.Never<Color>();
            public IObservable<string> NameStream() => Observable.Never<string>();
            public IObservable<bool> VisibilityStream() => Observable.Never<bool>();
            public IObservable<Color> BackgroundColorStream() => Observable.Never<Color>();
        }
    }
}
