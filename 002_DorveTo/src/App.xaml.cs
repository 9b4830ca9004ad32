using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Unity;
using DorveTo.Core.Common.Domain.App;
using DorveTo.Core.Common.Domain.GuiProfile;
using DorveTo.Core.WPF.View;
using DorveTo.Core.WPF.View.Ribbon;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Vs.WPF.View;
using DorveTo.Vs.WPF.View.Ribbon;
using DorveTo.Vs.WPF.ViewModel;
using DorveTo.Vs.WPF.ViewModel.Backstage;
using DorveTo.Vs.WPF.ViewModel.Main;
using Viewport3D = DorveTo.Core.WPF.View.View.Viewport3D.Viewport3D;

// In a namespace of its own: a class App in DorveTo would hide the App.Views namespace from the views.
namespace DorveTo.Startup
{
    /// <summary>
    /// The program's start: registers every type, runs the startup steps, shows the main view and
    /// hands the command line (project, state name, DEM, ortho) to the backstage.
    /// </summary>
    public partial class App : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var container = new UnityContainer();
            ITypeRegistry registry = new UnityServiceRegistry(container);
            CoreViewModelBootstrapper.Bootstrap(registry);
            VsViewModelBootstrapper.Bootstrap(registry);
            ViewBootstrapper.Bootstrap(registry);
            VsWpfViewBootstrapper.Bootstrap(registry);
            ServiceRegistrar2.RegisterAll(registry);
            ServiceRegistrar3.RegisterComponents(registry);
            ServiceRegistrations.RegisterServices(registry);
            ServiceRegistration2.RegisterDefaults(registry);
            MappingRegistry.RegisterMappings(registry);
            MappingBootstrap.RegisterAllMappings(registry);
            InterfaceRegistry.RegisterMappings(registry);
            TypeRegistration.Register(registry);
            LayerRegistrar.RegisterLayerTypes(registry);
            ConverterRegistrar.RegisterConverters(registry);
            ServiceRegistrar.RegisterServices(registry);
            GenericInvoker.Dispatch(registry);
            PipelineSteps.RunSteps(registry);
            ReportExtensions.SubmitReport(registry);
            SurfaceCommands.ApplyCommands(registry);

            // The static hand-offs: the error log (also for what background code relays) and the
            // usage-event store.
            ExceptionReporter.SetLogger(registry.Resolve<ILogSink2>());
            ExceptionRelay.SetHandler(exception => ExceptionReporter.LogException(exception, false));
            HostBridge.SetHost(registry.Resolve<IEntryStore>());

            // The view models apply the application culture as they are built: give it its source first.
            CultureHelper.SetContext(registry.Resolve<ICultureProvider>());

            // The computing thread's scheduling, handed on before anything can schedule.
            SchedulerBridge.SetHost(registry.Resolve<ITaskScheduling>());

            // Startup steps that the registries map and nothing else runs.
            registry.Resolve<HeaderView>().PrepareForSequentialProcessing();
            registry.Resolve<IStartable2>().Start();
            registry.Resolve<IStartable3>().Start();
            registry.Resolve<IInitializable>().Initialize();
            registry.Resolve<IActionable>().Initialize();
            await registry.Resolve<IStartable>().Initialize();

            // Registered by their own type to be created at startup, where they subscribe.
            foreach (var type in new[]
                     {
                         typeof(AnnotationSynchronizer), typeof(ProjectChangeRelay), typeof(SelectionRelay),
                         typeof(LayerStyleCoordinator), typeof(StyleChangeRelay), typeof(ResourceSubscriptionManager),
                         typeof(IpcMessageHandler), typeof(PositionSyncer), typeof(SubscriptionHandler),
                         typeof(ProjectWatcher), typeof(StatusWatcher), typeof(ViewportInputBinder),
                         typeof(BusyPeriodRecorder), typeof(DrawingEventRouter),
                     })
            {
                container.Resolve(type);
            }

            var mainView = (VsMainView)registry.Resolve<IMainView>();

            // The computing thread starts with the main window's handle (made as the view is built); the
            // start waits for its signal that the thread's scheduler exists.
            using (var computingThreadStarted = new ManualResetEvent(false))
            {
                registry.Resolve<IUnhandledExceptionRelay>().RegisterWaitHandle(new WindowInteropHelper(mainView).EnsureHandle(), computingThreadStarted);
                computingThreadStarted.WaitOne();
            }

            mainView.DataContext = registry.Resolve<VsMainViewModel>();
            var viewport = registry.Resolve<Viewport3D>();
            // The input settings box sits over the viewport, on the input settings view model.
            viewport.SetInputSettingsView(new DorveTo.Vs.WPF.View.InputSettingsBox.InputSettingsBox
            {
                DataContext = registry.Resolve<DorveTo.Vs.WPF.ViewModel.InputMode.InputSettingsViewModel>(),
            });
            mainView.SetViewPort3D(viewport);
            mainView.Show();

            // The ribbon of the licence's tier, shown again whenever the tier changes.
            var ribbonViews = registry.Resolve<IAsyncCommandSet>();
            registry.Resolve<IGuiModeSource2>().GuiProfileStream()
                .DistinctUntilChanged()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(profile => ShowRibbonOfTier(ribbonViews, profile));

            var args = e.Args;
            await registry.Resolve<VsBackstageViewModel>().Init(new DorveToApplicationArguments(
                args.ElementAtOrDefault(0), args.ElementAtOrDefault(1), args.ElementAtOrDefault(2), args.ElementAtOrDefault(3)));
        }

        /// <summary>The commands run in order of rank, Valley first.</summary>
        private static Task ShowRibbonOfTier(IAsyncCommandSet ribbonViews, GuiProfile profile)
        {
            switch (profile)
            {
                case GuiProfile.Valley:
                    return ribbonViews.RunFirstCommand();
                case GuiProfile.Ridge:
                    return ribbonViews.RunSecondCommand();
                case GuiProfile.Mountain:
                    return ribbonViews.RunThirdCommand();
                case GuiProfile.Peak:
                    return ribbonViews.RunFourthCommand();
                default:
                    throw new ArgumentOutOfRangeException(nameof(profile));
            }
        }
    }
}
