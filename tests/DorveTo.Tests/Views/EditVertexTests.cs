using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.WPF.ViewModel.Biz;
using DorveTo.Vs.WPF.ViewModel.Drawing;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Jobs 22 and 28 (edit vertices on the terrain, in XY or in Z; rebuild the surfaces): the edit
    /// tab's buttons switch the input mode through the input mode service, apply the edit and run
    /// the surface commands.
    /// </summary>
    public class EditVertexTests
    {
        private readonly AppState _app = new AppState();
        private readonly Services _services = new Services();
        private readonly EditViewModel _tab;

        public EditVertexTests()
        {
            _tab = new EditViewModel(_app, new ViewModelInputModeKeeper(_services), _services, _services, _services);
        }

        [Fact]
        public void TheButtonsSwitchTheEditModeApplyAndRebuild()
        {
            _tab.EditVertex_EditXYCommand.Execute(null);
            _tab.EditVertex_EditZCommand.Execute(null);
            _tab.SetEditVertexCommand.Execute(null);
            _tab.ApplyEditVertexCommand.Execute(null);
            _tab.RebuildSurfaceFeaturesCommand.Execute(null);

            Assert.Equal(new[] { "mode XYEditing", "mode ZEditing", "mode OnTerrainEditing", "apply", "rebuild" }, _services.Sent);
        }

        private sealed class Services : InputModeFeatureService, IPointSelector, SurfaceFeatureService
        {
            public readonly List<string> Sent = new List<string>();
            private readonly BehaviorSubject<InputMode> _mode = new BehaviorSubject<InputMode>(InputMode.Default);

            public IObservable<InputMode> ObserveInputMode() => _mode;

            public Task<bool> SetInputModeAsync(InputMode mode)
            {
                Sent.Add("mode " + mode);
                _mode.OnNext(mode);
                return Task.FromResult(true);
            }

            public IObservable<Vector32?> ObserveSelectedPoint() => Observable.Never<Vector32?>();
            public Task SelectPointAsync(Vector32 point) => Send("select");
            public Task ClearSelectionAsync() => Send("apply");
            public IObservable<bool> ObserveTileStatus() => Observable.Never<bool>();
            public IObservable<bool> ObserveGroupStatus() => Observable.Never<bool>();
            public Task StartLoadAsync() => Send("triangulate");
            public Task TriangulateWithinBoundaryAsync() => Send("triangulate within");
            public Task RefreshAsync() => Send("update");
            public Task ClearAsync() => Send("reset");
            public Task RebuildAsync() => Send("rebuild");

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
