/*
 * Keeps the offset shown for the selected rasters in step with the offset applied through
 * RasterOffsetFeatureService. A value written to SelectionOffsetZ is recorded as the active offset
 * and sent to the service. When the display unit system changes, the active offset is converted
 * and written back to both properties inside a NoPropertyChangedPropagationScope, which is handed
 * the same flag that SetSelectedOffsetZ checks. ActiveSelectionOffsetZChanged and
 * ActiveRasterIsVisibleChanged update the shown offset and the spinner visibility from incoming
 * values.
 */
#region Namespace declarations

using System;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using PostSharp.Patterns.Model;

#endregion

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    /// <summary>
    /// ViewModel for the raster "Offset" part of the User Interface.
    /// </summary>
    [NotifyPropertyChanged]
    internal partial class RasterOffsetViewModel : ViewModelBase
    {
        /// <summary>
        /// Composite format whose placeholder takes the length unit abbreviation; the result is
        /// itself a two-decimal numeric format, e.g. "0.00 m" for an abbreviation of "m".
        /// </summary>
        private const string OffsetDisplayFormatTemplate = "0.00 {0}";
        private readonly RasterOffsetFeatureService _rasterOffsetFeatureService;
        /// <summary>
        /// Created as true and never reassigned here; SetSelectedOffsetZ sends values to the
        /// service only while it reads true, and both scopes below receive this same instance.
        /// </summary>
        private readonly PropagationFlag _mustPropagateChangesToService = true;
        private double? offsetZ;
        private double actualOffsetZ;
        private bool verticalRefreshInProgress;
        private string verticalOffsetValue;

        public RasterOffsetViewModel(IViewModelObservables viewModelObservables, RasterOffsetFeatureService rasterOffsetFeatureService)
            : base(viewModelObservables, true)
        {
            _rasterOffsetFeatureService = rasterOffsetFeatureService;
        }

        public string OffsetDisplayFormat { get; set; }

        /// <summary>The offset shown for the selected rasters; a value entered here is applied to them.</summary>
        public double? SelectionOffsetZ
        {
            get { return offsetZ; }
            set
            {
                offsetZ = value;
                SetSelectedOffsetZ(value);
            }
        }

        /// <summary>The offset last applied.</summary>
        public double ActiveSelectionOffsetZ
        {
            get { return actualOffsetZ; }
            private set { actualOffsetZ = value; }
        }

        public bool OffsetZSpinnerIsVisible { get; private set; }

        private string OffsetFormatText
        {
            get { return verticalOffsetValue; }
            set { verticalOffsetValue = value; }
        }

        /// <inheritdoc />
        protected override void OnDisplayMeasurementSystemChanged(
            UnitSet? oldMeasurementSystem,
            UnitSet? newMeasurementSystem)
        {
            // Starts from the last applied offset, so if either unit system is null the value is
            // kept unconverted.
            double convertedOffsetZ = ActiveSelectionOffsetZ;

            if (oldMeasurementSystem.HasValue && newMeasurementSystem.HasValue)
            {
                convertedOffsetZ =
                    MeasurementSystemHelper.ConvertTo(oldMeasurementSystem.Value.LengthUnit,
                        newMeasurementSystem.Value.LengthUnit,
                        ActiveSelectionOffsetZ);
            }

            // With no new unit system the abbreviation falls back to empty, leaving "0.00 " with a
            // trailing space.
            OffsetDisplayFormat =
                string.Format(
                    OffsetDisplayFormatTemplate,
                    newMeasurementSystem?.LengthUnit.Abbreviation() ?? string.Empty);

            using (var scope =
                NoPropertyChangedPropagationScope.Activate(
                    _mustPropagateChangesToService,
                    this)) //Prevent the converted offsets from being propagated back to the service.
            {
                // Both properties are set so the shown and last applied offsets agree in the new
                // unit.
                SelectionOffsetZ = convertedOffsetZ;
                ActiveSelectionOffsetZ = convertedOffsetZ;
            }
        }

        private async void SetSelectedOffsetZ(double? offsetZ)
        {
            // A null offset changes neither the active offset nor the service.
            if (_mustPropagateChangesToService &&
                offsetZ.HasValue) //Prevent infinite notification cycle.
            {
                // Recorded before awaiting the service, so ActiveSelectionOffsetZ already holds
                // the requested value while ApplyOffsetAsync is still running.
                ActiveSelectionOffsetZ = offsetZ.Value;
                await _rasterOffsetFeatureService.ApplyOffsetAsync(offsetZ.Value);
            }
        }

        private void ActiveSelectionOffsetZChanged(Tuple<double?, bool> offsetZ)
        {
            using (var scope =
                NoPropertyChangedPropagationScope.Activate(
                    _mustPropagateChangesToService,
                    this)) //Prevent the displayed offset from being propagated back to the service.
            {
                // When the incoming offset is null, the display falls back to the last applied
                // offset instead of going blank.
                SelectionOffsetZ = offsetZ.Item1 ?? ActiveSelectionOffsetZ;
            }
        }

        private void ActiveRasterIsVisibleChanged(bool isVisible)
        {
            OffsetZSpinnerIsVisible = isVisible;
        }
    }
}
