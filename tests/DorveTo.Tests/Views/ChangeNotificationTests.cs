using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Proxy;
using DorveTo.Core.Engine.Feature.Contract.Feature.Proxy;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.Biz;
using DorveTo.Core.WPF.ViewModel.CoordinateSystem;
using DorveTo.Core.WPF.ViewModel.ViewModel.Backstage;
using DorveTo.Tests.ModelB;
using DorveTo.Vs.WPF.ViewModel.Tools;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// The [NotifyPropertyChanged] aspect, woven by stubs/PostSharp.Fody and PropertyChanged.Fody:
    /// setting a plain auto-property raises its change and those of the properties that read it,
    /// so bound views refresh; a method that writes a field raises the properties whose getters read
    /// it (job 54's list of systems); a property that reads a property of a child object is raised when
    /// the child raises it (the ribbon's input mode toggles); a class with the aspect that does not implement
    /// INotifyPropertyChanged itself gets it (job 55's proxy settings listen to their own changes).
    /// </summary>
    public class ChangeNotificationTests
    {
        [Fact]
        public void SettingAnAutoPropertyRaisesItAndThePropertiesReadingIt()
        {
            var state = new AppState();
            var toast = new ToastNotificationViewModel(state);
            var raised = new List<string>();
            toast.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            state.Busy.OnNext(true);
            state.Busy.OnNext(true);

            Assert.True(toast.IsAppBusy);
            Assert.Single(raised.FindAll(name => name == nameof(toast.IsAppBusy)));
            Assert.Contains(nameof(toast.IsEnabled), raised);
        }

        [Fact]
        public async Task AMethodWritingAFieldRaisesThePropertiesWhoseGettersReadIt()
        {
            var systems = new TaskCompletionSource<IReadOnlyCollection<HorizontalCoordinateSystem>>();
            var projectCs = new ProjectCoordinateSystemViewModel(new AppState(),
                Stub<ICoordinateSource>.Create(("GetHorizontalSystemsAsync", _ => systems.Task)));
            var raised = new List<string>();
            projectCs.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            // Opening the list clears it while the systems load (a loaded list is a WPF collection
            // view, which .NET 10 lacks): the list, its search text and its visibility read the field.
            // Run off the test's context, which would wait for the load.
            await Task.Run(() => projectCs.ChangeProjectCsCommand.Execute(null));

            Assert.Equal(new[] { nameof(projectCs.IsProjectCsPopupOpen), nameof(projectCs.SearchText), nameof(projectCs.AssignableCoordinateSystems),
                nameof(projectCs.MustShowProjectAssignableCoordinateSystems) }, raised);
        }

        [Fact]
        public void AnInputModeSetOnOneTabIsRaisedOnTheOthers()
        {
            // The container shares one keeper between the tabs.
            var keeper = new ViewModelInputModeKeeper(Stub<InputModeFeatureService>.Create(("SetInputModeAsync", _ => Task.FromResult(true))));
            var terrainTab = new DrawingToolsCreateViewModel(new AppState(), keeper);
            var toolsTab = new ToolsViewModel(new AppState(), keeper, Stub<IAsyncControl>.Create(), Stub<IPageState>.Create(),
                Stub<IFlushable3>.Create(), Stub<ISelectionPolicy>.Create());
            var raised = new List<string>();
            terrainTab.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            toolsTab.ActiveInputMode = InputMode.ItemErase;

            Assert.Equal(InputMode.ItemErase, terrainTab.ActiveInputMode);
            Assert.Contains(nameof(terrainTab.ActiveInputMode), raised);
        }

        [Fact]
        public async Task AProxyEditIsSavedOnClosingAndTheLoadedSettingsAreNot()
        {
            var service = new ProxyService();
            var settings = new ProxySettingsViewModel(service);
            await Task.Yield();
            Assert.IsAssignableFrom<INotifyPropertyChanged>(settings);
            Assert.Equal("10.0.0.2", settings.ProxyHost);
            settings.HandleProxySettingsClosed();
            Assert.Empty(service.Saved);

            settings.ProxyHost = "10.0.0.3";
            settings.HandleProxySettingsClosed();
            settings.HandleProxySettingsClosed();

            Assert.Equal(new[] { "10.0.0.3" }, service.Saved.ConvertAll(saved => saved.ProxyHost));
        }

        private sealed class ProxyService : IProxySettingsService
        {
            public readonly List<ProxySettingsDto> Saved = new List<ProxySettingsDto>();

            public Task<ProxySettingsDto> GetProxySettingsAsync() => Task.FromResult(new ProxySettingsDto
                    { ActiveProxyServerOption = ProxyServerOption.HttpProxy, ProxyHost = "10.0.0.2", ProxyPort = 8080 });

            public Task SaveProxySettingsAsync(ProxySettingsDto settings)
            {
                Saved.Add(settings);
                return Task.CompletedTask;
            }
        }
    }
}
