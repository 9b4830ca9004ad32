/*
 * Adds seven private fields to the ribbon view model, one per child view model (help, mosaic
 * tools, point grid, profile line, raster offset, navigation, measure), and marks the class as
 * implementing ICollapsibleTabChangeViewModelObservables. The fields have no initializers, so each
 * stays null until assigned.
 */
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.Ribbon;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using DorveTo.Vs.WPF.ViewModel.Navigation;

namespace DorveTo.Vs.WPF.ViewModel.Main
{
    partial class RibbonViewModel : ICollapsibleTabChangeViewModelObservables
    {
        private HelpViewModel _HelpViewModel;

        private MosaicToolsViewModel mosaicTools;

        private PointGridViewModel pointGrid;

        private ProfileLineViewModel _ProfileLineViewModel;

        private RasterOffsetViewModel rasterOffset;

        private VsNavigationViewModel _VsNavigationViewModel;

        private MeasureViewModel measure;
    }
}
