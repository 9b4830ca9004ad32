namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    /// <summary>
    /// A density unit: a mass unit per volume unit.
    /// </summary>
    internal struct DensityUnit
    {
        public DensityUnit(MassUnit massUnit, VolumeUnit volumeUnit)
        {
            MassUnit = massUnit;
            VolumeUnit = volumeUnit;
        }

        public MassUnit MassUnit { get; }

        public VolumeUnit VolumeUnit { get; }
    }
}
