using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 33 (raster Z offset): the offset box applies the offset typed in to the selected raster,
    /// and a change of display units converts the offset shown without applying it again.
    /// </summary>
    public class RasterOffsetTests
    {
        [Fact]
        public void TheTypedOffsetIsAppliedAndAUnitsChangeOnlyConvertsIt()
        {
            var app = new AppState();
            var rasters = new Rasters();
            var box = new RasterOffsetViewModel(app, rasters);

            box.SelectionOffsetZ = 3;
            box.SelectionOffsetZ = null;
            app.Units.OnNext(MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialIntl));

            Assert.Equal(new[] { 3d }, rasters.Applied);
            Assert.Equal(3 / 0.3048, box.ActiveSelectionOffsetZ, 6);
            Assert.Equal(3 / 0.3048, box.SelectionOffsetZ.Value, 6);
            Assert.Equal("0.00 ft", box.OffsetDisplayFormat);
        }

        private sealed class Rasters : RasterOffsetFeatureService
        {
            public readonly List<double> Applied = new List<double>();

            public Task ApplyOffsetAsync(double offset)
            {
                Applied.Add(offset);
                return Task.CompletedTask;
            }
        }
    }
}
