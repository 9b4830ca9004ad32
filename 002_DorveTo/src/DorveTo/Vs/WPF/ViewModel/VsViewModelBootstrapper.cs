/*
 * Registers the application's view model types, taken from both the shared Core namespaces and the
 * Vs-specific ones, with a type registry the caller passes in. Bootstrap makes one RegisterMapping
 * call per entry. The single-argument form names a concrete view model. The two-argument form
 * binds a service interface to the class that serves it. Nothing is resolved or created here; the
 * registry only receives mappings.
 */
using DorveTo.Core.WPF.ViewModel.Backstage;
using DorveTo.Vs.WPF.ViewModel.Backstage;
using DorveTo.Vs.WPF.ViewModel.Drawing;
using DorveTo.Vs.WPF.ViewModel.InputMode;
using DorveTo.Vs.WPF.ViewModel.Layer;
using DorveTo.Vs.WPF.ViewModel.Main;
using DorveTo.Vs.WPF.ViewModel.Navigation;
using DorveTo.Vs.WPF.ViewModel.ProjectContent;
using DorveTo.Vs.WPF.ViewModel.Structure;
using DorveTo.Vs.WPF.ViewModel.Tools;
using DorveTo.Vs.WPF.ViewModel.Transform;
using DorveTo.Vs.WPF.ViewModel.Water;

namespace DorveTo.Vs.WPF.ViewModel {
    /// <summary>
    /// Holds no state of its own; calling Bootstrap twice simply repeats every registration, and
    /// what that does is up to the registry.
    /// </summary>
    static class VsViewModelBootstrapper
    {
        /// <summary>
        /// Each listed type is handed to the registry exactly once by name, except
        /// VsBackstageViewModel, which also appears as the service's implementation at the end.
        /// </summary>
        public static void Bootstrap (ITypeRegistry container)
        {
            // Inside namespace DorveTo.Vs.WPF.ViewModel, the prefix Core resolves through the
            // enclosing DorveTo namespace. The usings above import none of the
            // Core.WPF.ViewModel.ViewModel namespaces, so these names must stay qualified.
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.Annotation.AnnotationViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.BoundaryViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.CutFillMapViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Tools.DrawingToolsCreateViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.DrawingViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Drawing.EditViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.ExportViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.InputMode.InputSettingsViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Main.VsMainViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.MaterialViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.MosaicToolsViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.PointGridViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.ProfileLineViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.RasterOffsetViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Main.RibbonViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.StockpileViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.StylingViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Tools.ToolsViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Transform.TransformViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.VolumeViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Water.WaterViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.ItemInfoDisplayViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Backstage.VsBackstageViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.ProjectContent.ProjectContentViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Backstage.NewProjectViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.Backstage.OpenProjectViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.ShareProject.ShareProjectButtonViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.RibbonToolBarViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.Dropbox.ConnectYourDropboxButtonViewModel>();
            container.RegisterMapping<Core.WPF.ViewModel.ViewModel.Dropbox.MoveToDropboxButtonsViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Main.VsStatusBarViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Navigation.VsNavigationViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Backstage.SettingsViewModel>();
            // No using above covers the TerrainLens namespace, so only the full name reaches this
            // type.
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.TerrainLens.VsTerrainLensViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Layer.LayerViewModel>();
            container.RegisterMapping<DorveTo.Vs.WPF.ViewModel.Structure.StructureViewModel>();
            // VsBackstageViewModel is written unqualified here and resolves through the using of
            // the Vs Backstage namespace. It is the same class registered on its own earlier.
            // Whether a request for the interface and a request for the class yield one shared
            // instance depends on the registry, not on this code.
            container.RegisterMapping<Core.WPF.ViewModel.Backstage.IBackstageViewModelService, VsBackstageViewModel>();
            // The backstage makes its pages through the factory, which joins each to it.
            container.RegisterMapping<IViewModelFactory, ViewModelFactory>();
        
        }
    }
}
