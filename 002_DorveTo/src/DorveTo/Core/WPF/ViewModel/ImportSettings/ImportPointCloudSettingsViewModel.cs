/*
 * A view model for a paged point-cloud import dialog. It holds the chosen horizontal coordinate
 * system, or a manually chosen measurement system when the user doesn't know it, along with the
 * export options and a set of classification items. It also decides, page by page, whether the
 * user may go on. The constructor lays out the pages: a coordinate-system page only when the data
 * is not WGS84, then a terrain page. It pushes a caption with the page position to the caller's
 * subject at start and again whenever CurrentPage changes. Commands move between pages, select or
 * clear every classification, and set DialogResult to true or false for the dialog's owner to
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Toolkit.Collection;
using DorveTo.Core.Resources.L10N.Common;

namespace DorveTo.Core.WPF.ViewModel.ImportSettings
{
    [NotifyPropertyChanged]
    internal partial class ImportPointCloudSettingsViewModel
    {
        /// <summary>
        /// Supplied by the caller; EmitWindowCaption sends each caption through its OnNext.
        /// </summary>
        private readonly ISubject<string> _windowCaptionEmitter;

        /// <summary>
        /// Page count and page indices are fixed in the constructor. An index of -1 means that page
        /// is absent: with WGS84 data, _csPage stays -1, _terrainPage is 0 and _totalPages is 1.
        /// </summary>
        private int _totalPages;
        private int _csPage = -1;
        private int _terrainPage = -1;
        private bool _isDontKnowCsChecked;
        private MeasurementSystem? _manuallySelectedMeasurementSystem;

        [SafeForDependencyAnalysis] public HorizontalCoordinateSystem SelectedCoordinateSystem { get; set; }

        /// <summary>
        /// Falls back to the localized Undefined text when no system is chosen or its description
        /// is null.
        /// </summary>
        [SafeForDependencyAnalysis] public string SelectedCoordinateSystemName => SelectedCoordinateSystem?.Description ?? StringResources.Undefined;

        public CoordinateSystemListViewModel<HorizontalCoordinateSystemListItem> SortedAvailableCoordinateSystems { get; }

        public bool IsDontKnowCsChecked
        {
            get => _isDontKnowCsChecked;
            // Every set clears the list selection, even when the value is false or unchanged, so
            // ticking or unticking "don't know" discards the chosen system.
            set
            {
                SelectedCoordinateSystem = null;
                _isDontKnowCsChecked = value;
            }
        }

        [SafeForDependencyAnalysis]
        public MeasurementSystem? DerivedMeasurementSystem
        {
            get
            {
                // Read once into a local so the null check and the returned value come from the
                // same object.
                var cs = SelectedCoordinateSystem;
                if (cs == null)
                    return null;
                return cs.MeasurementSystem;
            }
        }

        /// <summary>
        /// A collection of point cloud classification view models.
        /// </summary>
        public IReadOnlyCollection<PointCloudClassificationViewModel> PointCloudClassificationCollection { get; }

        public MeasurementSystem? ManuallySelectedMeasurementSystem
        {
            get => _manuallySelectedMeasurementSystem;
            set => _manuallySelectedMeasurementSystem = value;
        }

        public bool IsWgs84 { get; }

        public bool IsExportImageVisible { get; }

        public bool IsExportImageChecked { get; set; }

        public bool IsExportElevationHighPointsChecked { get; set; }

        public bool IsExportElevationLowPointsChecked { get; set; }

        public bool IsExportElevationClassesChecked { get; set; }

        /// <summary>
        /// These two flags are always opposite; they are recomputed together from the
        /// classification collection.
        /// </summary>
        public bool IsSelectAllLinkVisible { get; private set; }

        public bool IsSelectNoneLinkVisible { get; private set; }

        /// <summary>
        /// The custom-class list is shown only when there is more than one classification.
        /// </summary>
        public bool IsCustomClassesVisible { get; }

        /// <summary>The index of the page shown: the coordinate-system page, then the terrain page.</summary>
        public int CurrentPage { get; private set; }

        /// <summary>True when the user runs the import, false when they cancel; null while the dialog is open.</summary>
        public bool? DialogResult { get; private set; }

        [SafeForDependencyAnalysis]
        public bool IsNextButtonEnabled => GetIsNextButtonEnabled();

        [SafeForDependencyAnalysis]
        public bool IsPreviousButtonEnabled => CurrentPage > 0;

        /// <summary>
        /// With two pages this is true at CurrentPage 1; with one page (WGS84) it is true at once.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool IsLastPage => CurrentPage == _totalPages - 1;

        /// <summary>
        /// Each read of a command property builds a new RelayCommand around the private methods
        /// below.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public ICommand SelectAllClassificationsCommand => new RelayCommand(SelectAllClassifications);

        [IgnoreAutoChangeNotification]
        public ICommand SelectNoneClassificationsCommand => new RelayCommand(SelectNoneClassifications);

        [IgnoreAutoChangeNotification]
        public ICommand PreviousCommand => new RelayCommand(Previous, () => IsPreviousButtonEnabled);

        /// <summary>
        /// Next also requires that this is not the last page; there, RunCommand takes over with the
        /// same validity rule.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public ICommand NextCommand => new RelayCommand(Next, () => IsNextButtonEnabled && !IsLastPage);

        [IgnoreAutoChangeNotification]
        public ICommand CancelCommand => new RelayCommand(Cancel);

        [IgnoreAutoChangeNotification]
        public ICommand SetCoordinateSystemCommand => new RelayCommand2<HorizontalCoordinateSystemListItem>(SetCoordinateSystem);

        /// <summary>
        /// BindProperty links the command to IsNextButtonEnabled, so the Run button's enabled state
        /// can follow that property.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public ICommand RunCommand => PropertyBindingExtensions.BindProperty(new RelayCommand(() => { DialogResult = true; }, () => IsNextButtonEnabled), this, vm => vm.IsNextButtonEnabled);

        /// <summary>
        /// Upper-cases the first character and lower-cases the rest, e.g. "hELLO" becomes "Hello";
        /// null or empty input is returned as is.
        /// </summary>
        private static string FixCaps(string inputString)
        {
            if (string.IsNullOrEmpty(inputString))
                return inputString;

            var s = inputString.ToLower();
            return string.Concat(inputString.ToUpper().First().ToString(), s.Substring(1));
        }

        /// <summary>
        /// On the coordinate-system page, the requirement depends on "don't know": when it is
        /// ticked, a manual measurement system is needed; otherwise a selected system is. On the
        /// terrain page, any of image, high-point or low-point export is enough on its own. Class
        /// export needs at least one selected class, so ticking only classes with none selected
        /// gives false.
        /// </summary>
        private bool GetIsNextButtonEnabled()
        {
            if (CurrentPage == _csPage)
            {
                if (IsDontKnowCsChecked)
                    return ManuallySelectedMeasurementSystem != null;

                return SelectedCoordinateSystem != null;
            }

            if (CurrentPage == _terrainPage)
            {
                if (IsExportImageChecked || IsExportElevationHighPointsChecked || IsExportElevationLowPointsChecked)
                    return true;

                if (IsExportElevationClassesChecked)
                    return PointCloudClassificationCollection.Any(p => p.IsSelected);

                return false;
            }

            // Any index matching neither page, such as -1, disables moving on.
            return false;
        }


        public ImportPointCloudSettingsViewModel(bool isExportImageVisible, bool isExportImageChecked, bool isExportElevationHighPointsChecked, bool isExportElevationLowPointsChecked, bool isExportElevationClassesChecked, HorizontalCoordinateSystem selectedCoordinateSystem, IReadOnlyList<HorizontalCoordinateSystem> sortedAvailableCoordinateSystems, bool dontKnowCs, MeasurementSystem? manuallySelectedMeasurementSystem, bool isWgs84, IEnumerable<PointCloudClassificationViewModel> pointCloudClassificationViewModels, ISubject<string> windowCaptionEmitter)
        {
            _windowCaptionEmitter = windowCaptionEmitter;
            // Set before SelectedCoordinateSystem below, because this setter clears the selection;
            // the reverse order would drop the passed-in system.
            IsDontKnowCsChecked = dontKnowCs;
            ManuallySelectedMeasurementSystem = manuallySelectedMeasurementSystem;
            IsWgs84 = isWgs84;
            IsExportImageVisible = isExportImageVisible;
            IsExportImageChecked = isExportImageChecked;
            IsExportElevationHighPointsChecked = isExportElevationHighPointsChecked;
            IsExportElevationLowPointsChecked = isExportElevationLowPointsChecked;
            IsExportElevationClassesChecked = isExportElevationClassesChecked;

            #region Coordinate System List
            SelectedCoordinateSystem = selectedCoordinateSystem;
            SortedAvailableCoordinateSystems = new CoordinateSystemListViewModel<HorizontalCoordinateSystemListItem>(sortedAvailableCoordinateSystems.Select(cs => new HorizontalCoordinateSystemListItem(cs)));
            #endregion

            #region Point Cloud Classifications

            var pointCloudClassificationCollection = new DeepObservableCollection<PointCloudClassificationViewModel>(pointCloudClassificationViewModels);

            void SetSelectAllLinkRelativeVisibility()
            {
                // All returns true on an empty collection, so with no classes the "select none"
                // link is shown and "select all" is hidden.
                var areAllSelected = pointCloudClassificationCollection.All(pointCloudClass => pointCloudClass.IsSelected);
                IsSelectAllLinkVisible = !areAllSelected;
                IsSelectNoneLinkVisible = areAllSelected;
            }

            SetSelectAllLinkRelativeVisibility();

            // Link visibility is recomputed on each CollectionChanged this collection raises.
            pointCloudClassificationCollection.CollectionChanged += (o, args) => SetSelectAllLinkRelativeVisibility();

            PointCloudClassificationCollection = pointCloudClassificationCollection;
            IsCustomClassesVisible = PointCloudClassificationCollection.Count > 1;

            #endregion

            CurrentPage = 0;

            // Pages are numbered in order of creation. For non-WGS84 data, the coordinate-system
            // page gets 0 and the terrain page 1, giving two pages.
            if (!isWgs84)
            {
                _csPage = _totalPages;
                _totalPages++;
            }
            _terrainPage = _totalPages;
            _totalPages++;

            // Sends the first caption now; the listener below re-sends it whenever CurrentPage
            // changes.
            EmitWindowCaption();
            PropertyChangeBinder.Listen(this, vm => CurrentPage, signal => EmitWindowCaption(), false);
        }

        /// <summary>
        /// Forwards to the parameterless overload, ignoring the signal value.
        /// </summary>
        private void EmitWindowCaption(int signal) => EmitWindowCaption();

        /// <summary>The dialog's title names the page shown, e.g. "Import point cloud (1/2)".</summary>
        private void EmitWindowCaption() =>
            _windowCaptionEmitter.OnNext($"{StringResources.ImportPointCloud} ({CurrentPage + 1}/{_totalPages})");

        private void SelectAllClassifications()
        {
            foreach (var pointCloudClassification in PointCloudClassificationCollection)
                pointCloudClassification.IsSelected = true;
        }

        private void SelectNoneClassifications()
        {
            foreach (var pointCloudClassification in PointCloudClassificationCollection)
                pointCloudClassification.IsSelected = false;
        }

        private void Cancel()
        {
            DialogResult = false;
        }

        private void Previous()
        {
            // Guards keep CurrentPage within 0 to _totalPages - 1 even if a command runs while
            // disabled.
            if (CurrentPage > 0)
                CurrentPage--;
        }

        private void Next()
        {
            if (CurrentPage < _totalPages - 1)
                CurrentPage++;
        }

        /// <summary>
        /// Run and CanRun match the action and condition that RunCommand builds inline.
        /// </summary>
        private void Run()
        {
            DialogResult = true;
        }

        private bool CanRun()
        {
            return IsNextButtonEnabled;
        }

        private void SetCoordinateSystem(HorizontalCoordinateSystemListItem csli)
        {
            // A null item is ignored, so the current selection stays.
            if (csli != null)
                SelectedCoordinateSystem = csli.CoordinateSystem;
        }
    }
}
