using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.WPF.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Jobs 29 and 30 (TIN terrain modifications, offset terrain): the terrain tab starts the TIN
    /// modifications and offsets the terrain by the level shown, which follows the display units.
    /// </summary>
    public class TerrainOperationTests
    {
        [Fact]
        public void TheUserStartsTinModificationsAndOffsetsByTheLevelShown()
        {
            var app = new AppState();
            var terrain = new Terrain();
            var tab = new TerrainOperationViewModel(app, terrain, terrain);

            tab.StartTinTerrainModificationsCommand.Execute(null);
            tab.Level = 2;
            tab.OffsetTerrain.Execute(null);
            app.Units.OnNext(MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialIntl));
            tab.OffsetTerrain.Execute(null);

            Assert.Equal(new[] { "start", "offset 2", "offset " + 2 / 0.3048 }, terrain.Sent);
            Assert.Equal("0.00 ft", tab.LevelFormat);
        }

        private sealed class Terrain : IAsyncStarter, IScaleAnimator
        {
            public readonly List<string> Sent = new List<string>();

            public Task StartAsync() => Send("start");
            public Task OffsetTerrainAsync(double offset) => Send("offset " + offset);
            public Task CreateExtentModifierAsync(double offset) => Send("extent " + offset);

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
