using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.WPF.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 53 (display units): the status bar's units box sends the user's choice to the unit
    /// settings and shows the units they report.
    /// </summary>
    public class DisplayUnitsTests
    {
        private readonly AppState _app = new AppState();
        private readonly Units _units = new Units();
        private readonly DisplayMeasurementSystemViewModel _box;

        public DisplayUnitsTests()
        {
            _box = new DisplayMeasurementSystemViewModel(_app, _units);
        }

        [Fact]
        public void TheChosenUnitsReachTheUnitSettings()
        {
            Assert.Equal(new MeasurementSystem?[] { MeasurementSystem.Metric, MeasurementSystem.ImperialUS, MeasurementSystem.ImperialIntl },
                _box.DisplayMeasurementSystems.Keys.ToArray());

            _box.ActiveDisplayMeasurementSystem = MeasurementSystem.ImperialUS;

            Assert.Equal(new MeasurementSystem?[] { MeasurementSystem.ImperialUS }, _units.Sent);
        }

        [Fact]
        public void ReportedUnitsAreShownAndNotSentBackAndNoneShowTheNotice()
        {
            _units.Current.OnNext(MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialIntl));
            Assert.Equal(MeasurementSystem.ImperialIntl, _box.ActiveDisplayMeasurementSystem);
            Assert.True(_box.MustShowDisplayUnitsComboBox);
            Assert.False(_box.MustShowUndefinedDisplayUnitsText);

            _units.Current.OnNext(null);
            Assert.Null(_box.ActiveDisplayMeasurementSystem);
            Assert.False(_box.MustShowDisplayUnitsComboBox);
            Assert.True(_box.MustShowUndefinedDisplayUnitsText);
            Assert.Empty(_units.Sent);
        }

        [Theory]
        [InlineData(nameof(ApplicationGuiMode.Normal), false, false, true)]
        [InlineData(nameof(ApplicationGuiMode.NoCanvas), false, false, true)]
        [InlineData(nameof(ApplicationGuiMode.Idle), false, false, false)]
        [InlineData(nameof(ApplicationGuiMode.Normal), true, false, false)]
        [InlineData(nameof(ApplicationGuiMode.Normal), false, true, false)]
        public void TheUnitsCanBeChangedInAnIdleEditableProject(string mode, bool busy, bool viewOnly, bool enabled)
        {
            _app.Mode.OnNext(Enum.Parse<ApplicationGuiMode>(mode));
            _app.Busy.OnNext(busy);
            _app.ViewOnly.OnNext(viewOnly);

            Assert.Equal(enabled, _box.IsEnabled);
        }

        private sealed class Units : IUnitSettings
        {
            public readonly List<MeasurementSystem?> Sent = new List<MeasurementSystem?>();
            public readonly Subject<UnitSet?> Current = new Subject<UnitSet?>();

            public IObservable<UnitSet?> ObserveUnitSet() => Current;

            public Task SetMeasurementSystem(MeasurementSystem? measurementSystem)
            {
                Sent.Add(measurementSystem);
                return Task.CompletedTask;
            }
        }
    }
}
