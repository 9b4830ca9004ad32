/*
 * Offers a choice among three measurement systems for display and keeps that choice in step with
 * the unit settings service in both directions. The constructor builds the system-to-description
 * lookup once and subscribes to the service's unit-set stream. Each reported unit set updates the
 * selection inside a scope tied to the propagation flag. A selection made through the property
 * setter goes to the service. A null unit set hides the combo box and shows the undefined-units
 * text instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel
{
    [NotifyPropertyChanged]
    internal class DisplayMeasurementSystemViewModel : ViewModelBase
    {
        /// <summary>
        /// Editable only while the project run is not busy and the project is not view-only.
        /// </summary>
        public override bool IsEnabled => IsInProjectRunNonBusy && !IsInViewOnlyProject;

        /// <summary>
        /// Returns the same dictionary instance built in the constructor. It is keyed by nullable
        /// system to match the nullable selection type.
        /// </summary>
        public Dictionary<MeasurementSystem?, string> DisplayMeasurementSystems => _availableMeasurementSystemsLookup;

        private Dictionary<MeasurementSystem?, string> _availableMeasurementSystemsLookup;

        private MeasurementSystem? _activeDisplayMeasurementSystem;

        /// <summary>The display units chosen; a choice made here is sent to the unit settings.</summary>
        public MeasurementSystem? ActiveDisplayMeasurementSystem
        {
            get => _activeDisplayMeasurementSystem;
            set
            {
                // The field is stored before the service call, so the getter reflects the new
                // choice at once.
                _activeDisplayMeasurementSystem = value;
                SetActiveDisplayMeasurementSystem(value);
            }
        }

        public bool MustShowDisplayUnitsComboBox { get; private set; }

        public bool MustShowUndefinedDisplayUnitsText { get; private set; }

        private readonly IUnitSettings _displayMeasurementSystemFeatureService;
        /// <summary>
        /// Starts true and is read by SetActiveDisplayMeasurementSystem before each call to the
        /// service.
        /// </summary>
        private readonly PropagationFlag _mustPropagateMeasurementSystemToService = true;

        /// <summary>Follows the unit settings: the units they report are shown without being sent back.</summary>
        public DisplayMeasurementSystemViewModel(IViewModelObservables viewModelObservables, IUnitSettings displayMeasurementSystemFeatureService)
            : base(viewModelObservables, true)
        {
            _displayMeasurementSystemFeatureService = displayMeasurementSystemFeatureService;
            _availableMeasurementSystemsLookup = GetAvailableDisplayMeasurementSystemLookup(CultureHelper.GetApplicationCulture());
            displayMeasurementSystemFeatureService.ObserveUnitSet().Subscribe(OnActiveDisplayMeasurementSystemChanged);
        }

        private static Dictionary<MeasurementSystem?, string> GetAvailableDisplayMeasurementSystemLookup(CultureInfo appCulture)
        {
            var availableDisplayMeasurementSystemsLookup = new Dictionary<MeasurementSystem?, string>();

            // Only these three systems are offered, in this order. Dictionary.Add would throw if a
            // key were repeated.
            foreach (var availableMeasurementSystem in new[] { MeasurementSystem.Metric, MeasurementSystem.ImperialUS, MeasurementSystem.ImperialIntl })
            {
                availableDisplayMeasurementSystemsLookup.Add(availableMeasurementSystem, MeasurementSystemFacade.GetDescription(availableMeasurementSystem));
            }

            return availableDisplayMeasurementSystemsLookup;
        }

        /// <summary>
        /// The setter calls this without awaiting it, so the setter returns before the service
        /// finishes.
        /// </summary>
        private async void SetActiveDisplayMeasurementSystem(MeasurementSystem? measurementSystem)
        {
            if (_mustPropagateMeasurementSystemToService)
            {
                await _displayMeasurementSystemFeatureService.SetMeasurementSystem(measurementSystem);
            }
        }

        private void OnActiveDisplayMeasurementSystemChanged(UnitSet? activeMeasurementSystem)
        {
            // The selection is assigned inside this scope, which is given the propagation flag and
            // this view model.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateMeasurementSystemToService, this))
            {
                ActiveDisplayMeasurementSystem = activeMeasurementSystem?.MeasurementSystem;
            }

            // For example, a unit set for Metric shows the combo box with Metric selected. A null
            // unit set clears the selection and shows the undefined-units text.
            var must = activeMeasurementSystem != null;
            MustShowDisplayUnitsComboBox          = must;
            MustShowUndefinedDisplayUnitsText = !must;
        }
    }
}
