using System;

namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    /// <summary>
    /// A density unit: a mass unit per volume unit, such as t/m³ or ton/yd³.
    /// </summary>
    internal readonly struct DensityUnit : IEquatable<DensityUnit>
    {
        public DensityUnit(MassUnit massUnit, VolumeUnit volumeUnit)
        {
            MassUnit = massUnit;
            VolumeUnit = volumeUnit;
        }

        public MassUnit MassUnit { get; }

        public VolumeUnit VolumeUnit { get; }

        public bool Equals(DensityUnit other) => MassUnit == other.MassUnit && VolumeUnit == other.VolumeUnit;

        public override bool Equals(object obj) => obj is DensityUnit other && Equals(other);

        public override int GetHashCode() => ((int)MassUnit * 397) ^ (int)VolumeUnit;

        public static bool operator ==(DensityUnit a, DensityUnit b) => a.Equals(b);

        public static bool operator !=(DensityUnit a, DensityUnit b) => !a.Equals(b);
    }
}
