/*
 * Registers the core WPF view models and their supporting services with a type registry, so that
 * they can later be resolved by type. Bootstrap takes the registry from its caller and makes two
 * groups of calls: first it registers concrete view models under their own type, then it maps
 * interfaces to the classes that implement them.
 */
using DorveTo.Core.WPF.ViewModel.Activation;
using DorveTo.Core.WPF.ViewModel.Backstage;
using DorveTo.Core.WPF.ViewModel.Biz;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.CoordinateSystem;
using DorveTo.Core.WPF.ViewModel.PreprocessList;
using DorveTo.Core.WPF.ViewModel.WindowTitle;

namespace DorveTo.Core.WPF.ViewModel
{
    internal static class CoreViewModelBootstrapper
    {
        public static void Bootstrap( ITypeRegistry container )
        {
            // These view models are registered under their own class, so they are requested by
            // that concrete type.
            container.RegisterMapping<CursorCoordinatesViewModel>();
            container.RegisterMapping<DisplayMeasurementSystemViewModel>();
            container.RegisterMapping<GraphicsSettingsViewModel>();
            container.RegisterMapping<HelpViewModel>();
            container.RegisterMapping<ActivationViewModel>();
            container.RegisterMapping<TerrainStateBarViewModel>();
            container.RegisterMapping<PreprocessBoxListViewModel>();
            container.RegisterMapping<ProgressViewModel>();
            container.RegisterMapping<ProjectLoadingProgressViewModel>();
            container.RegisterMapping<ProjectViewComponentsViewModel>();
            container.RegisterMapping<ToposurfaceViewModel>();
            container.RegisterMapping<ToastNotificationViewModel>();
            container.RegisterMapping<Viewport3DViewModel>();
            container.RegisterMapping<ViewportTooltipViewModel>();
            container.RegisterMapping<WindowTitleViewModel>();
            container.RegisterMapping<ProjectCoordinateSystemViewModel>();

            // PreprocessBoxListViewModel and ActivationViewModel are also registered above under
            // their own type, so each can be requested either concretely or through its service
            // interface.
            container.RegisterMapping<IPreprocessListViewModelService, PreprocessBoxListViewModel>();
            container.RegisterMapping<IActivationViewModelService, ActivationViewModel>();
            container.RegisterMapping<IViewModelObservables, ViewModelObservables>();
            container.RegisterMapping<IViewModelInputModeKeeper, ViewModelInputModeKeeper>();
            // One class backs both the emitter interface and the observables interface. Whether
            // both resolve to the same instance depends on the registry's lifetime rules.
            container.RegisterMapping<IPreprocessBoxEmitterService, PreprocessBoxObservableService>();
            container.RegisterMapping<IPreprocessBoxObservables, PreprocessBoxObservableService>();
        }
    }
}
