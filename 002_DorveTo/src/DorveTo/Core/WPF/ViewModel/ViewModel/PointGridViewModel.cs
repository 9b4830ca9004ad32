/*
 * View model for choosing a point grid kind and entering its spacing, azimuth and elasticity
 * values, shown in the current display length units, and handing them to the point grid service.
 * The constructor sets unit-dependent defaults, builds the unit format strings from the default
 * measurement system, initialises the base, then starts an asynchronous load of the available grid
 * kinds that selects the first one. When the displayed measurement system changes, the override
 * converts the three length values between units and rebuilds both format strings. The icon path
 * is derived from the selected kind on each read, and the plot command passes the current values
 * unchanged to the service.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using PostSharp.Patterns.Model;


namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    [NotifyPropertyChanged]
    internal partial class PointGridViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Runs once, before any instance is built, so every icon path is this root with an icon
        /// short name appended directly.
        /// </summary>
        static PointGridViewModel()
        {
            PointGridIconSourceRoot = ResourceFacade.ImageRootUri;
        }

        #endregion

        #region Readonly & Constant Fields

        /// <summary>
        /// The placeholder receives the length unit abbreviation, so the bound format shows two
        /// decimals followed by the unit.
        /// </summary>
        private const string QPointElasticityDisplayFormatTemplate = "0.00 {0}";
        private const string AxisSpacingSizeFormatTemplate = "0.00 {0}";
        private const string QPointGridIconFileShortName = "PointGridQPoints-64.ico";
        private const string LowPassGridIconFileShortName = "PointGridLowPass-64.ico";
        private const string TriangularGridIconFileShortName = "PointGridTriangular-64.ico";
        private const string RectangularGridIconFileShortName = "PointGridRectangular-64.ico";

        private static readonly string PointGridIconSourceRoot;

        /// <summary>
        /// The same service supplies the grid kinds and receives the values when the surface is
        /// plotted.
        /// </summary>
        private readonly IEnumValueProvider _pointGridService;

        #endregion

        #region Properties

        /// <summary>
        /// The labels start in the default units and the inputs at their defaults; the grid kinds
        /// come from the point grid service.
        /// </summary>
        public PointGridViewModel(IViewModelObservables viewModelObservables, IEnumValueProvider pointGridService)
            : base(viewModelObservables, false)
        {
            // The service must be assigned before the grid kind load starts, and the defaults are
            // set before the base is initialised.
            _pointGridService = pointGridService;
            SetDefaultsToInput();
            InitializeViewModel();
            // This is not awaited, so the available kinds stay unset and the selected kind keeps
            // its default until the load finishes.
            UpdateAvailablePointGridTypes();
        }

        public PointGridKind SelectedPointGridType { get; set; }

        public double RegularGridAxisSpacingSizeForDisplay { get; set; }

        public double RegularGridAzimuth { get; set; }

        public double LowPassGridAxisSpacingSizeForDisplay { get; set; }

        public double QPointElasticityForDisplay { get; set; }

        /// <summary>
        /// A new command is built on every read.
        /// </summary>
        public ICommand PlotSurfaceCommand => new RelayCommand(PlotSurface);

        public string QPointElasticityDisplayFormat { get; private set; }

        /// <summary>
        /// Feet-based units get a minimum of 0.1, all others 0.05; the step below follows the same
        /// rule.
        /// </summary>
        public double QPointElasticityMinimumForDisplay
        {
            get
            {
                return AreDisplayUnitsInFoot() ? 0.1 : 0.05;
            }
        }


        public double QPointElasticityInDecrementForDisplay
        {
            get
            {
                return AreDisplayUnitsInFoot() ? 0.1 : 0.05;
            }
        }


        public IEnumerable<EnumValueDescription<PointGridKind>> AvailablePointGridTypes { get; private set; }

        /// <summary>
        /// Recomputed on every read; a kind other than the four mapped ones makes this getter
        /// throw.
        /// </summary>
        public string PointGridIconSource => GetPointGridIconSourceForPointGridType(SelectedPointGridType);

        public string AxisSpacingSizeDisplayFormat { get; private set; }


        public double RegularGridAxisSpacingSizeMinimumForDisplay
        {
            get
            {
                return AreDisplayUnitsInFoot() ? 0.3 : 0.1;
            }
        }

        #endregion

        #region Event Handling & Overrides

        protected override void OnDisplayMeasurementSystemChanged(UnitSet? oldMeasurementSystem, UnitSet? newMeasurementSystem)
        {
            double qPointElasticity, lowPassGridAxisSpacingSize, regularGridAxisSpacingSize;

            // Values are converted only when both the old and the new system are known; otherwise
            // the numbers are kept as they are and only the labels change.
            if (oldMeasurementSystem.HasValue && newMeasurementSystem.HasValue)
            {
                qPointElasticity = MeasurementSystemHelper.Convert(QPointElasticityForDisplay, oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);

                lowPassGridAxisSpacingSize = MeasurementSystemHelper.Convert(LowPassGridAxisSpacingSizeForDisplay,
                    oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);

                regularGridAxisSpacingSize = MeasurementSystemHelper.Convert(RegularGridAxisSpacingSizeForDisplay,
                    oldMeasurementSystem.Value.LengthUnit, newMeasurementSystem.Value.LengthUnit);
            }
            else
            {
                qPointElasticity = QPointElasticityForDisplay;
                lowPassGridAxisSpacingSize = LowPassGridAxisSpacingSizeForDisplay;
                regularGridAxisSpacingSize = RegularGridAxisSpacingSizeForDisplay;
            }

            // With no new system the abbreviation is empty, so each format becomes the number
            // pattern with a trailing space and no unit.
            string abbreviation = newMeasurementSystem.HasValue
                ? MeasurementSystemHelper.Abbreviation(newMeasurementSystem.Value.LengthUnit)
                : string.Empty;

            QPointElasticityDisplayFormat = string.Format(QPointElasticityDisplayFormatTemplate, abbreviation);
            QPointElasticityForDisplay = qPointElasticity;
            LowPassGridAxisSpacingSizeForDisplay = lowPassGridAxisSpacingSize;
            AxisSpacingSizeDisplayFormat = string.Format(AxisSpacingSizeFormatTemplate, abbreviation);
            RegularGridAxisSpacingSizeForDisplay = regularGridAxisSpacingSize;
        }

        #endregion

        #region Operations

        private static string GetPointGridIconSourceForPointGridType(PointGridKind pointGridType)
        {
            string uri = PointGridIconSourceRoot + GetPointGridIconFileShortNameForPointGridType(pointGridType);

            return uri;
        }


        private static string GetPointGridIconFileShortNameForPointGridType(PointGridKind pointGridType)
        {
            string iconFileShortName;

            switch (pointGridType)
            {
                case PointGridKind.QPoints:
                    iconFileShortName = QPointGridIconFileShortName;
                    break;

                case PointGridKind.Triangular:
                    iconFileShortName = TriangularGridIconFileShortName;
                    break;

                case PointGridKind.Rectangular:
                    iconFileShortName = RectangularGridIconFileShortName;
                    break;

                case PointGridKind.LowPass:
                    iconFileShortName = LowPassGridIconFileShortName;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("pointGridType", pointGridType, null);
            }

            return iconFileShortName;
        }


        /// <summary>
        /// True only for Triangular and Rectangular; QPoints and LowPass are not regular grids.
        /// </summary>
        private static bool IsRegularPointGrid(PointGridKind pointGridType)
        {
            return (pointGridType == PointGridKind.Triangular) || (pointGridType == PointGridKind.Rectangular);
        }


        /// <summary>
        /// With no displayed system this takes the non-feet branch, giving spacings 10 and 30 and
        /// elasticity 0.5; feet give 30, 100 and 2.0. Azimuth is 0 in both cases.
        /// </summary>
        private void SetDefaultsToInput()
        {
            bool areDisplayUnitsInFoot = AreDisplayUnitsInFoot();

            RegularGridAxisSpacingSizeForDisplay = areDisplayUnitsInFoot ? 30.0 : 10.0;
            LowPassGridAxisSpacingSizeForDisplay = areDisplayUnitsInFoot ? 100.0 : 30.0;
            QPointElasticityForDisplay = areDisplayUnitsInFoot ? 2.0 : 0.5;
            RegularGridAzimuth = 0.0;
        }


        /// <summary>
        /// The format strings are built first, so they already exist when base initialisation runs.
        /// </summary>
        private void InitializeViewModel()
        {
            InitializeViewModelSync();
            InitializeViewModelAsync();
        }


        private void InitializeViewModelSync()
        {
            // This uses the default system, not the displayed one; the display-change override
            // replaces these formats later.
            string abbreviation = MeasurementSystemHelper.Abbreviation(DefaultMeasurementSystem.LengthUnit);

            QPointElasticityDisplayFormat = string.Format(QPointElasticityDisplayFormatTemplate, abbreviation);
            AxisSpacingSizeDisplayFormat = string.Format(AxisSpacingSizeFormatTemplate, abbreviation);
        }


        /// <summary>
        /// Nothing is awaited here, so the base initialisation runs synchronously on the caller's
        /// thread.
        /// </summary>
        private async void InitializeViewModelAsync()
        {
            InitializeViewModelBase();
        }


        private async void UpdateAvailablePointGridTypes()
        {
            AvailablePointGridTypes = await _pointGridService.LoadEnumValues();

            // The first loaded kind becomes the selection; an empty list makes First throw inside
            // this async void method.
            SelectedPointGridType = AvailablePointGridTypes.First().Value;
        }


        /// <summary>
        /// A missing displayed system counts as not feet, and both the international foot and the
        /// US survey foot count as feet.
        /// </summary>
        private bool AreDisplayUnitsInFoot()
        {
            if (DisplayedMeasurementSystem == null)
            {
                return false;
            }

            return (DisplayedMeasurementSystem.Value.LengthUnit == LengthUnit.Foot) || (DisplayedMeasurementSystem.Value.LengthUnit == LengthUnit.USSurveyFoot);
        }


        /// <summary>
        /// The values are sent in display units exactly as entered, with no conversion to another
        /// system.
        /// </summary>
        private async void PlotSurface()
        {
            await _pointGridService.SetEnumBounds(SelectedPointGridType, RegularGridAxisSpacingSizeForDisplay,
                RegularGridAzimuth, LowPassGridAxisSpacingSizeForDisplay, QPointElasticityForDisplay);
        }

        /// <summary>
        /// The flag is ignored; each call reloads the kinds and resets the selection to the first
        /// one.
        /// </summary>
        private void UpdateAvailablePointGridTypes(bool signal)
        {
            UpdateAvailablePointGridTypes();
        }


        #endregion
    }
}
