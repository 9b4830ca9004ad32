/*
 * Gathers the ribbon's child view models and exposes two tab-change streams. Each child view model
 * arrives once through the constructor and is stored in a read-only property for the ribbon's
 * views to bind to. The two streams are taken once, at construction, from the notifier argument's
 * ChangedStream and SavedStream. The explicit interface getters then return those stored
 * references, so every read yields the same instance. PostSharp's NotifyPropertyChanged aspect is
 * applied to the class.
 */
using System;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.Ribbon;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using DorveTo.Core.WPF.ViewModel.ViewModel.Annotation;

namespace DorveTo.Vs.WPF.ViewModel.Main
{
    [NotifyPropertyChanged]
    internal partial class RibbonViewModel : ICollapsibleTabChangeViewModelObservables
    {
        /// <summary>
        /// Holds the stream from ChangedStream, captured in the constructor; it is reachable only
        /// through CollapsibleTabMightGoingToBeChangedObservable.
        /// </summary>
        private readonly IObservable<ObservableBoolean> toolsTabGoingChanged;
        /// <summary>
        /// Holds the stream from SavedStream; it backs CollapsibleTabMightHaveChangedObservable.
        /// </summary>
        private readonly IObservable<ObservableBoolean> toolsTabHaveChanged;

        /// <summary>
        /// Like every child view model property below, this one is get-only and set in the
        /// constructor, so its reference is fixed once construction ends.
        /// </summary>
        public AnnotationViewModel AnnotationViewModel { get; }

        public DorveTo.Vs.WPF.ViewModel.Backstage.VsBackstageViewModel BackstageViewModel { get; }

        public CutFillMapViewModel CutFillMapViewModel { get; }

        public DorveTo.Vs.WPF.ViewModel.Tools.DrawingToolsCreateViewModel DrawingToolsCreateViewModel { get; }

        public DrawingViewModel DrawingViewModel { get; }

        public ExportViewModel ExportViewModel { get; }

        public BoundaryViewModel BoundaryViewModel { get; }

        public MeasureViewModel MeasureViewModel { get; }

        public MosaicToolsViewModel MosaicToolsViewModel { get; }

        public PointGridViewModel PointGridViewModel { get; }

        public ProfileLineViewModel ProfileLineViewModel { get; }

        public StockpileViewModel StockpileViewModel { get; }

        public DorveTo.Vs.WPF.ViewModel.Structure.StructureViewModel StructureViewModel { get; }

        public StylingViewModel StylingViewModel { get; }

        public RasterOffsetViewModel RasterOffsetViewModel { get; }

        public TerrainOperationViewModel TerrainOperationViewModel { get; }

        public DorveTo.Vs.WPF.ViewModel.Tools.ToolsViewModel ToolsViewModel { get; }

        public ToposurfaceViewModel ToposurfaceViewModel { get; }

        public VolumeViewModel VolumeViewModel { get; }

        public DorveTo.Vs.WPF.ViewModel.Water.WaterViewModel WaterViewModel { get; }

        public HelpViewModel HelpViewModel { get; }

        /// <summary>
        /// The property name differs from its type VsTerrainLensViewModel; bindings must use
        /// TerrainAnalysisViewModel.
        /// </summary>
        public DorveTo.Vs.WPF.ViewModel.TerrainLens.VsTerrainLensViewModel TerrainAnalysisViewModel { get; }

        public DorveTo.Vs.WPF.ViewModel.Transform.TransformViewModel TransformViewModel { get; }

        public DorveTo.Vs.WPF.ViewModel.Navigation.VsNavigationViewModel NavigationViewModel { get; }

        public DorveTo.Vs.WPF.ViewModel.Drawing.EditViewModel EditViewModel { get; }

        /// <summary>
        /// The ribbon's toolbar view model, held next to the tab view models and set from the
        /// ribbonToolBarViewModel argument.
        /// </summary>
        public RibbonToolBarViewModel RibbonToolBarViewModel { get; }

        /// <summary>
        /// Copies each argument unchanged into its matching property, with no null checks, so a
        /// null argument leaves that property null. The notifier argument is not kept; only the two
        /// streams it returns are stored.
        /// </summary>
        public RibbonViewModel(AnnotationViewModel annotationViewModel, DorveTo.Vs.WPF.ViewModel.Backstage.VsBackstageViewModel backstageViewModel, IBooNotifier contextualTabsObservables, CutFillMapViewModel cutFillMapViewModel, DorveTo.Vs.WPF.ViewModel.Tools.DrawingToolsCreateViewModel drawingToolsCreateViewModel, DrawingViewModel drawingViewModel, DorveTo.Vs.WPF.ViewModel.Drawing.EditViewModel editViewModel, ExportViewModel exportViewModel, BoundaryViewModel boundaryViewModel, MeasureViewModel measureViewModel, MosaicToolsViewModel mosaicToolsViewModel, DorveTo.Vs.WPF.ViewModel.Navigation.VsNavigationViewModel navigationViewModel, PointGridViewModel pointGridViewModel, ProfileLineViewModel profileLineViewModel, StockpileViewModel stockpileViewModel, DorveTo.Vs.WPF.ViewModel.Structure.StructureViewModel structureViewModel, StylingViewModel stylingNamingForDrawingViewModel, RasterOffsetViewModel rasterOffsetViewModel, RibbonToolBarViewModel ribbonToolBarViewModel, TerrainOperationViewModel terrainOperationViewModel, DorveTo.Vs.WPF.ViewModel.Tools.ToolsViewModel toolsViewModel, ToposurfaceViewModel toposurfaceViewModel, DorveTo.Vs.WPF.ViewModel.TerrainLens.VsTerrainLensViewModel terrainAnalysisViewModel, DorveTo.Vs.WPF.ViewModel.Transform.TransformViewModel transformViewModel, VolumeViewModel volumeViewModel, DorveTo.Vs.WPF.ViewModel.Water.WaterViewModel waterViewModel, HelpViewModel helpViewModel)
        {
            this.AnnotationViewModel = annotationViewModel;
            this.BackstageViewModel = backstageViewModel;
            this.CutFillMapViewModel = cutFillMapViewModel;
            this.DrawingToolsCreateViewModel = drawingToolsCreateViewModel;
            this.DrawingViewModel = drawingViewModel;
            this.EditViewModel = editViewModel;
            this.ExportViewModel = exportViewModel;
            this.BoundaryViewModel = boundaryViewModel;
            this.MeasureViewModel = measureViewModel;
            this.MosaicToolsViewModel = mosaicToolsViewModel;
            this.PointGridViewModel = pointGridViewModel;
            this.ProfileLineViewModel = profileLineViewModel;
            this.StockpileViewModel = stockpileViewModel;
            this.StructureViewModel = structureViewModel;
            // The parameter name differs from the property; this argument is what StylingViewModel
            // exposes.
            this.StylingViewModel = stylingNamingForDrawingViewModel;
            this.RasterOffsetViewModel = rasterOffsetViewModel;
            this.RibbonToolBarViewModel = ribbonToolBarViewModel;
            this.TerrainOperationViewModel = terrainOperationViewModel;
            this.ToolsViewModel = toolsViewModel;
            this.ToposurfaceViewModel = toposurfaceViewModel;
            this.VolumeViewModel = volumeViewModel;
            this.WaterViewModel = waterViewModel;
            this.HelpViewModel = helpViewModel;
            this.TerrainAnalysisViewModel = terrainAnalysisViewModel;
            this.TransformViewModel = transformViewModel;
            this.NavigationViewModel = navigationViewModel;
            // ChangedStream and SavedStream are each called once, here, so later reads of the
            // interface properties never call the notifier again.
            this.toolsTabGoingChanged = contextualTabsObservables.ChangedStream();
            this.toolsTabHaveChanged = contextualTabsObservables.SavedStream();
        }

        /// <summary>
        /// This is an explicit interface member, so it is visible only through an
        /// ICollapsibleTabChangeViewModelObservables reference; a binding path against
        /// RibbonViewModel itself will not find it.
        /// </summary>
        IObservable<ObservableBoolean> ICollapsibleTabChangeViewModelObservables.CollapsibleTabMightGoingToBeChangedObservable
        {
            get
            {
                // Returns the reference stored at construction, so every caller shares one stream
                // instance.
                return this.toolsTabGoingChanged;
            }
        }

        /// <summary>
        /// Also an explicit interface member; it supplies the stream taken from SavedStream, the
        /// counterpart to the ChangedStream one above.
        /// </summary>
        IObservable<ObservableBoolean> ICollapsibleTabChangeViewModelObservables.CollapsibleTabMightHaveChangedObservable
        {
            get
            {
                // Returns the stored SavedStream result unchanged.
                return this.toolsTabHaveChanged;
            }
        }
    }
}
