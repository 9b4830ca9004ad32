/*
 * Immutable bundle of a measurement system, one unit for each of six quantities (length, area,
 * volume, velocity, mass, density) and a display decimal count. It turns raw doubles into display
 * strings. The print methods format the number with a fixed-point pattern built from the decimal
 * count. They then append the unit abbreviation returned by MeasurementSystemHelper.Abbreviation
 * for the matching unit. Only length, area and volume have print methods.
 */
using DorveTo.Core.Common.Facade;

namespace DorveTo.Core.Common.Domain.MeasurementSystem {   
    internal struct UnitSet {       
        private readonly MeasurementSystem _measurementSystem;
        private readonly LengthUnit _lengthUnit;
        private readonly AreaUnit _areaUnit;
        private readonly VolumeUnit _volumeUnit;
        private readonly VelocityUnit _velocityUnit;
        private readonly MassUnit _massUnit;
        private readonly DensityUnit _densityUnit;
        /// <summary>
        /// Decimal count used by NumberFormat. The constructor defaults it to 2, but
        /// default(UnitSet) holds 0 here, and every unit field sits at its enum's zero value.
        /// </summary>
        private readonly int _displayDecimals;
        
        public UnitSet(
            MeasurementSystem measurementSystem,
            LengthUnit lengthUnit,
            AreaUnit areaUnit,
            VolumeUnit volumeUnit,
            VelocityUnit velocityUnit,
            MassUnit massUnit,
            DensityUnit densityUnit,
            int displayDecimals = 2) {
            
            _measurementSystem = measurementSystem;
            _lengthUnit = lengthUnit;
            _areaUnit = areaUnit;
            _volumeUnit = volumeUnit;
            _velocityUnit = velocityUnit;
            _massUnit = massUnit;
            _densityUnit = densityUnit;
            _displayDecimals = displayDecimals;
        }
        
        public readonly MeasurementSystem MeasurementSystem => _measurementSystem;
        public readonly LengthUnit LengthUnit => _lengthUnit;
        public readonly AreaUnit AreaUnit => _areaUnit;
        public readonly VolumeUnit VolumeUnit => _volumeUnit;
        public readonly VelocityUnit VelocityUnit => _velocityUnit;
        public readonly MassUnit MassUnit => _massUnit;
        public readonly DensityUnit DensityUnit => _densityUnit;

        /// <summary>
        /// Builds a standard fixed-point format string: with 2 decimals it is "F2", so 3.14159
        /// prints as "3.14". ToString without a provider uses the current culture's decimal
        /// separator.
        /// </summary>
        public string NumberFormat => $"F{DisplayDecimals}";

        public readonly int DisplayDecimals => _displayDecimals;

        public string PrintLength(double length) =>
            $"{length.ToString(NumberFormat)} {MeasurementSystemHelper.Abbreviation(LengthUnit)}";

        public string PrintArea(double area) =>
            $"{area.ToString(NumberFormat)} {MeasurementSystemHelper.Abbreviation(AreaUnit)}";
        
        public string PrintVolume(double volume) =>
            $"{volume.ToString(NumberFormat)} {MeasurementSystemHelper.Abbreviation(VolumeUnit)}";
    }
}
