using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using L10N = DorveTo.Core.Resources.L10N;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// Main viewmodel instance responsible for triangulation/contours.
    /// </summary>
    [NotifyPropertyChanged]
    class ToposurfaceViewModel : ViewModelBase
    {
        #region Data

        readonly ILengthConverter _contourLineService;
        readonly SurfaceFeatureService _surfaceService;
        bool _allowsBoundaryOperation;
        IEnumerable<string> _triangulateButtonHeaders;
        #endregion

        /// <summary>
        /// The contour intervals are converted to the default units before the view model follows
        /// the application state; the survey commands tell when triangulation and contours are
        /// possible.
        /// </summary>
        public ToposurfaceViewModel(IViewModelObservables viewModelObservables, ILengthConverter contourLineService, SurfaceFeatureService surfaceService,
            IToolPermissions toolPermissions)
            : base(viewModelObservables, false)
        {
            _contourLineService = contourLineService;
            _surfaceService = surfaceService;
            _triangulateButtonHeaders = new[] { L10N.GUI.RibbonStrings.ToposurfaceTriangulateWithin_ButtonHeader, L10N.GUI.RibbonStrings.ToposurfaceTriangulateAll_ButtonHeader };
            surfaceService.ObserveTileStatus().Subscribe(OnAllowsTriangulation);
            surfaceService.ObserveGroupStatus().Subscribe(OnAllowsCreatingContours);
            toolPermissions.AllowsTriangulateWithin.Subscribe(OnSetPlaceOnlyWithinBoundaryAllowed);
            InitializeViewModel();
        }

        public bool AllowsTriangulation { get; private set; }

        public bool AllowsCreatingContours { get; private set; }

        /// <summary>
        /// The header text follows the boundary flag: the within-boundary label when it is set, the
        /// whole-field label otherwise.
        /// </summary>
        [SafeForDependencyAnalysis]
        public string TriangulateButtonHeader =>
            _allowsBoundaryOperation
            ? L10N.GUI.RibbonStrings.ToposurfaceTriangulateWithin_ButtonHeader
            : L10N.GUI.RibbonStrings.ToposurfaceTriangulateAll_ButtonHeader;

        public IEnumerable<string> TriangulateButtonHeaders => _triangulateButtonHeaders;

        [SafeForDependencyAnalysis]
        public IReadOnlyList<double> ContourIntervalDistancesForDisplay { get; private set; }

        [SafeForDependencyAnalysis]
        public ICommand Triangulate => new RelayCommand(_OnTriangulateCommand);

        protected override async void OnDisplayMeasurementSystemChanged(UnitSet? oldMeasurementSystem, UnitSet? newMeasurementSystem)
        {
            // The list is replaced only when the conversion completes. A null measurement system
            // passes a null length unit to the converter.
            ContourIntervalDistancesForDisplay =
                await _contourLineService.ConvertLengthsAsync(newMeasurementSystem?.LengthUnit)
                ;
        }

        /// <summary>
        /// Event delegate for handling changes to which triangulation command is bound to the control.
        /// </summary>
        /// <param name="allowed">Value indicating whether a contour map will cover only the zone within
        /// the boundary, or all points in the field resulting from an unbounded triangulation.</param>
        private void OnSetPlaceOnlyWithinBoundaryAllowed(bool allowed)
        {
            // Both the button header and the command branch read this flag, so the label and the
            // action stay in step.
            _allowsBoundaryOperation = allowed;
        }

        private async void InitializeViewModel()
        {
            // Intervals are converted to the default unit system before the base view model is
            // initialized.
            ContourIntervalDistancesForDisplay = await _contourLineService.ConvertLengthsAsync(DefaultMeasurementSystem.LengthUnit);

            InitializeViewModelBase();
        }

        async void _OnTriangulateCommand()
        {
            // The flag is read at click time, so the branch follows the latest boundary setting
            // rather than the one in force when the command was created.
            if (_allowsBoundaryOperation)
                await _surfaceService.TriangulateWithinBoundaryAsync();
            else
                await _surfaceService.StartLoadAsync();
        }

        private void OnAllowsCreatingContours(bool allowed)
        {
            AllowsCreatingContours = allowed;
        }

        void OnAllowsTriangulation(bool allowed)
        {
            AllowsTriangulation = allowed;
        }
    }
}
