using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Domain.Navigation;
using DorveTo.Core.Common.Domain.ViewportMode;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Tests.ModelB;
using DorveTo.Vs.WPF.ViewModel.Navigation;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 57 (navigation and fly-through): the navigation tab switches the viewport between 2D and
    /// 3D, flies the chosen pattern and drives the fly-through.
    /// </summary>
    public class NavigationTests
    {
        private readonly AppState _app = new AppState();
        private readonly Navigation _navigation = new Navigation();
        private readonly VsNavigationViewModel _tab;

        public NavigationTests()
        {
            // Like the unit settings, report no units until they change, so the speed is not converted
            // while the view model is being made.
            _app.Units.OnNext(null);
            var components = new ObservableToggle();
            _tab = new VsNavigationViewModel(_app, _navigation, _navigation, _navigation,
                new ProjectViewComponentsViewModel(_app, components, components));
        }

        [Fact]
        public void TheUserSwitchesModesFliesAndDrivesTheFlyThrough()
        {
            _tab.SetViewportMode3DCommand.Execute(null);
            _tab.FlyCircleCommand.Execute(null);
            _tab.LoopFlyThrough = true;
            _tab.SpeedForDisplay = 20;
            _tab.SeekFlyThroughCommand.Execute(null);
            _tab.ShowCompassCommand.Execute(null);

            Assert.Equal(new[] { "mode Mode3D", "stop", "pattern Circle", "loop True", "speed 20", "seek 20 True", "compass True" },
                _navigation.Sent);
        }

        [Fact]
        public void TheCompassShownFromTheTabTurnsToTheCameraHeading()
        {
            // The tab's show compass reaches ReloadCoordinator2 (above); Viewport3D shows the compass
            // from its view model.
            var rotations = new Subject<Quaternion>();
            var viewport = new Viewport3DViewModel(_navigation, new ViewportTooltipViewModel());
            IAsyncToggle compass = new ReloadCoordinator2(new ViewportCompassBinder(viewport), Stub<IRecordingStatus>.Create(),
                Stub<IFlightController>.Create(("ObserveItems", _ => rotations), ("GetHeading", _ => Angle.FromDegrees(30))));

            compass.SetEnabledAsync(true);
            rotations.OnNext(default(Quaternion));

            Assert.True(viewport.IsCompassVisible);
            Assert.Equal(30, viewport.CompassAngleDegrees, 9);
        }

        [Fact]
        public void TheServicesModesAreShownAndNotSentBack()
        {
            _app.Mode.OnNext(ApplicationGuiMode.Normal);
            _navigation.Mode.OnNext(ViewportMode.Mode2D);
            _navigation.Underground.OnNext(true);

            Assert.True(_tab.Is2DModeActive);
            Assert.True(_tab.IsUnderGroundModeActive);
            Assert.Empty(_navigation.Sent);
        }

        private sealed class Navigation : IFlightCommands, IAsyncToggle, IPlaybackController
        {
            public readonly List<string> Sent = new List<string>();
            public readonly Subject<ViewportMode> Mode = new Subject<ViewportMode>();
            public readonly Subject<bool> Underground = new Subject<bool>();

            public IObservable<bool> ObserveActive() => Underground;
            public IObservable<ViewportMode> ObserveViewportMode() => Mode;
            public Task SetViewportMode(ViewportMode mode) => Send("mode " + mode);
            public Task Activate() => Send("activate");
            public Task SetFocusTarget(Angle target) => Send("focus");
            public Task Cancel() => Send("cancel");
            public Task SetPattern(FlyPattern pattern) => Send("pattern " + pattern);
            public Task Stop() => Send("stop");
            public Task SetActive(bool active) => Send("underground " + active);
            public Task SetEnabledAsync(bool enabled) => Send("compass " + enabled);
            public Task WaitForFramesAsync(int frameCount) => Send("wait");
            public Task StopAsync() => Send("stop flying");
            public Task PauseAsync() => Send("pause");
            public Task SeekAsync(double position, bool resume) => Send($"seek {position} {resume}");
            public Task SetVolumeAsync(double volume) => Send("speed " + volume);
            public Task SetLoopAsync(bool loop) => Send("loop " + loop);
            public Task ResumeAsync() => Send("resume");

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
