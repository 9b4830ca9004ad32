using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Engine.Feature.Contract.Feature.Transform;
using DorveTo.Vs.Engine.Feature.Contract.Transform;
using DorveTo.Vs.WPF.ViewModel.Transform;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 24 (densify and simplify): the transform tab sends the chosen method with its interval or
    /// area to the transform service, and keeps those lengths when the display units change.
    /// </summary>
    public class TransformTests
    {
        private readonly AppState _app = new AppState();
        private readonly Transforms _transforms = new Transforms();
        private readonly TransformViewModel _tab;

        public TransformTests()
        {
            _tab = new TransformViewModel(_app, new InputModeKeeper(), _transforms, new ToolPermissions());
        }

        [Fact]
        public void EachDensifyMethodAndSimplifyReachTheServiceWithItsValue()
        {
            _tab.RegularSamplingIntervalForDisplay = 2;
            _tab.DensifyElasticityForDisplay = 0.3;
            _tab.SimplifyAreaForDisplay = 4;
            foreach (DensifyType type in new[] { DensifyType.Regular, DensifyType.LowPass, DensifyType.BreakPoints })
            {
                _tab.SelectedDensifyType = type;
                _tab.ApplyDensifyCommand.Execute(null);
            }
            _tab.SelectedSimplifyType = SimplifyType.SimplifyIn3D;
            _tab.ApplySimplifyCommand.Execute(null);

            Assert.Equal(new[] { "regular 2", "low pass 2", "break points 0.3", "simplify SimplifyIn3D 4" }, _transforms.Sent);
        }

        [Fact]
        public void TheLengthsAreConvertedWhenTheDisplayUnitsChange()
        {
            Assert.Equal(0.5, _tab.RegularSamplingIntervalForDisplay);
            Assert.Equal(10, _tab.AlongDistanceForDisplay);

            _app.Units.OnNext(MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialIntl));

            Assert.Equal(0.5 / 0.3048, _tab.RegularSamplingIntervalForDisplay, 6);
            Assert.Equal(10 / 0.3048, _tab.AlongDistanceForDisplay, 6);
            Assert.Equal(300, _tab.RegularSamplingIntervalMaximumForDisplay);
        }

        private sealed class Transforms : ISurfaceSimplifier
        {
            public readonly List<string> Sent = new List<string>();

            public Task SetTopAsync(double top) => Send("regular " + top);
            public Task SetBottomAsync(double bottom) => Send("low pass " + bottom);
            public Task SetSpacingAsync(double spacing) => Send("break points " + spacing);
            public Task SimplifyAsync(SimplifyType simplifyType, double tolerance) => Send("simplify " + simplifyType + " " + tolerance);
            public Task RunSimplificationAsync() => Send("run");
            public Task CancelAsync() => Send("cancel");
            public Task ConvertToBoundaryAsync() => Send("to boundary");
            public Task ApplyAsync() => Send("apply");

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
