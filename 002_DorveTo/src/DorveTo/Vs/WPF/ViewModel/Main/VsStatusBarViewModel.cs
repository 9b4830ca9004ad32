/*
 * Bundles four view models into one object. The constructor receives the cursor coordinates,
 * display measurement system, navigation and project coordinate system view models. Read-only
 * properties then hand back those same instances unchanged.
 */
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.CoordinateSystem;
using DorveTo.Vs.WPF.ViewModel.Navigation;

namespace DorveTo.Vs.WPF.ViewModel.Main {
    internal class VsStatusBarViewModel {
        /// <summary>
        /// No argument is checked, so a null passed here is later returned by its property. The
        /// terrainInfoViewModel argument is the one stored as the project coordinate system.
        /// </summary>
        public VsStatusBarViewModel(
            CursorCoordinatesViewModel cursorCoordinatesViewModel,
            DisplayMeasurementSystemViewModel displayMeasurementSystemViewModel,
            VsNavigationViewModel navigationViewModel,
            ProjectCoordinateSystemViewModel terrainInfoViewModel) {
            cursorCoordinates = cursorCoordinatesViewModel;
            displayMeasurementSystem = displayMeasurementSystemViewModel;
            navigation = navigationViewModel;
            projectCoordinateSystem = terrainInfoViewModel;
        }

        /// <summary>
        /// Each backing field is readonly and set only in the constructor, so no property's value
        /// changes after construction.
        /// </summary>
        private readonly CursorCoordinatesViewModel cursorCoordinates;
        public CursorCoordinatesViewModel CursorCoordinatesViewModel {
            get { return cursorCoordinates; }
        }

        private readonly DisplayMeasurementSystemViewModel displayMeasurementSystem;
        public DisplayMeasurementSystemViewModel DisplayMeasurementSystemViewModel {
            get { return displayMeasurementSystem; }
        }

        private readonly VsNavigationViewModel navigation;
        public VsNavigationViewModel NavigationViewModel {
            get { return navigation; }
        }

        private readonly ProjectCoordinateSystemViewModel projectCoordinateSystem;
        public ProjectCoordinateSystemViewModel ProjectCoordinateSystemViewModel {
            get { return projectCoordinateSystem; }
        }
    }
}
