using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Display units (MeasurementUnitSetBinder on the program's UnitSetTracker): choosing a
    /// measurement system shows its unit set; no system shows none.
    /// </summary>
    public class DisplayUnitsTests
    {
        [Fact]
        public async Task ChosenSystemGivesItsUnitsAndNoneClearsThem()
        {
            var tracker = new UnitSetTracker(Stub<IDocumentModel>.Create());
            IUnitSettings units = new MeasurementUnitSetBinder(tracker, tracker);
            UnitSet? shown = null;
            units.ObserveUnitSet().Subscribe(set => shown = set);

            await units.SetMeasurementSystem(MeasurementSystem.Metric);
            Assert.Equal(LengthUnit.Meter, shown.Value.LengthUnit);
            Assert.Equal(VolumeUnit.CubicMeter, shown.Value.VolumeUnit);

            // US survey units show volumes in acre-feet.
            await units.SetMeasurementSystem(MeasurementSystem.ImperialUS);
            Assert.Equal(LengthUnit.USSurveyFoot, shown.Value.LengthUnit);
            Assert.Equal(VolumeUnit.AcreFoot, shown.Value.VolumeUnit);

            await units.SetMeasurementSystem(null);
            Assert.Null(shown);
        }
    }
}
