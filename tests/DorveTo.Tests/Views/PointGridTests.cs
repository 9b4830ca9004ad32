using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 32 (point grid): the point grid tab offers the grid kinds the service offers, starting with
    /// the first, and plots the chosen kind with the spacings, azimuth and elasticity entered.
    /// </summary>
    public class PointGridTests
    {
        [Fact]
        public void TheChosenGridIsPlottedWithTheValuesEntered()
        {
            var grids = new Grids();
            var tab = new PointGridViewModel(new AppState(), grids);
            Assert.Equal(PointGridKind.Triangular, tab.SelectedPointGridType);

            tab.SelectedPointGridType = PointGridKind.QPoints;
            tab.RegularGridAxisSpacingSizeForDisplay = 5;
            tab.RegularGridAzimuth = 30;
            tab.LowPassGridAxisSpacingSizeForDisplay = 2;
            tab.QPointElasticityForDisplay = 0.2;
            tab.PlotSurfaceCommand.Execute(null);

            Assert.Equal(new[] { "QPoints 5 30 2 0.2" }, grids.Sent);
        }

        private sealed class Grids : IEnumValueProvider
        {
            public readonly List<string> Sent = new List<string>();

            public IObservable<bool> IsEnumLoaded() => Observable.Return(true);

            public Task<IEnumerable<EnumValueDescription<PointGridKind>>> LoadEnumValues() =>
                Task.FromResult(EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<PointGridKind>()
                    .Where(kind => kind.Value != PointGridKind.Rectangular));

            public Task SetEnumBounds(PointGridKind gridKind, double horizontalInterval, double verticalInterval, double lowPassInterval, double qPointInterval)
            {
                Sent.Add($"{gridKind} {horizontalInterval} {verticalInterval} {lowPassInterval} {qPointInterval}");
                return Task.CompletedTask;
            }
        }
    }
}
