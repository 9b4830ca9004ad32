using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Toolkit.Enum;

namespace DorveTo.Core.Common.Facade
{
    /// <summary>
    /// This class holds unit lookup tables, which are built once from enum attributes and are
    /// read-only after that. Every conversion goes through a per-kind default unit.
    /// </summary>
    internal static class MeasurementSystemHelper
    {
        private static readonly Dictionary<LengthUnit, string> LengthUnitAbbrLookup = new Dictionary<LengthUnit, string>();

        private static readonly Dictionary<AreaUnit, string> AreaUnitAbbrLookup = new Dictionary<AreaUnit, string>();

        private static readonly Dictionary<VolumeUnit, string> VolumeUnitAbbrLookup = new Dictionary<VolumeUnit, string>();

        private static readonly Dictionary<VelocityUnit, string> VelocityUnitAbbrLookup = new Dictionary<VelocityUnit, string>();

        private static readonly Dictionary<MassUnit, string> MassUnitAbbrLookup = new Dictionary<MassUnit, string>();

        private static readonly Dictionary<LengthUnit, double> LengthToDefaultConversionFactorLookup = new Dictionary<LengthUnit, double>();

        private static readonly Dictionary<AreaUnit, double> AreaToDefaultConversionFactorLookup = new Dictionary<AreaUnit, double>();

        private static readonly Dictionary<VolumeUnit, double> VolumeToDefaultConversionFactorLookup = new Dictionary<VolumeUnit, double>();

        private static readonly Dictionary<VelocityUnit, double> VelocityToDefaultConversionFactorLookup = new Dictionary<VelocityUnit, double>();

        private static readonly Dictionary<MassUnit, double> MassToDefaultConversionFactorLookup = new Dictionary<MassUnit, double>();

        /// <summary>
        /// Every lookup is filled for every enum value before any member runs. If an enum value
        /// lacks a required attribute, the type initializer fails and every later use of this class
        /// throws TypeInitializationException.
        /// </summary>
        static MeasurementSystemHelper()
        {
            // Abbreviations are loaded before factors only by convention. The two groups are
            // independent, so their order does not matter.
            BuildupLengthUnitAbbrLookup();
            BuildupAreaUnitAbbrLookup();
            BuildupVolumeUnitAbbrLookup();
            BuildupVelocityUnitAbbrLookup();
            BuildupMassUnitAbbrLookup();

            BuildupLengthToDefaultConversionFactorLookup();
            BuildupAreaToDefaultConversionFactorLookup();
            BuildupVolumeToDefaultConversionFactorLookup();
            BuildupVelocityToDefaultConversionFactorLookup();
            BuildupMassToDefaultConversionFactorLookup();
        } 

        #region Conversion

        /// <summary>
        /// Convert length measurement value from one unit to another
        /// </summary>
        /// <param name="measureValue">value represented by fromLength</param>
        /// <param name="fromLength">from this measurement system</param>
        /// <param name="toLength">to this measurement system</param>
        public static double Convert(double measureValue, LengthUnit fromLength, LengthUnit toLength)
        {
            var conversionFactor = GetLengthConversionFactor(fromLength, toLength);

            // When the units are equal the factor is exactly 1, and the value passes through
            // unchanged.
            var convertedValue = measureValue * conversionFactor;

            return convertedValue;
        }


        /// <summary>
        /// Convert area measurement value from one system to another
        /// </summary>
        /// <param name="fromArea">from that area</param>
        /// <param name="toArea">to this area</param>
        /// <param name="measureValue">measurement value</param>
        public static double Convert(double measureValue, AreaUnit fromArea, AreaUnit toArea)
        {
            var conversionFactor = GetAreaConversionFactor(fromArea, toArea);

            var convertedValue = measureValue * conversionFactor;

            return convertedValue;
        }

        /// <summary>
        /// Convert volume measurement value from one system to another
        /// </summary>
        /// <param name="measureValue">measurement value</param>
        /// <param name="toVolume">to that unit</param>
        /// <param name="fromVolume">from this unit</param>
        public static double Convert(double measureValue, VolumeUnit fromVolume, VolumeUnit toVolume)
        {
            var conversionFactor = GetVolumeConversionFactor(fromVolume, toVolume);

            var convertedValue = measureValue * conversionFactor;

            return convertedValue;
        }

        /// <summary>
        /// Convert velocity measurement value from one VelocityUnit to another
        /// </summary>
        /// <param name="velocity">velocity</param>
        /// <param name="fromVelocity">from this velocity unit</param>
        /// <param name="toVelocity">to this velocity unit</param>
        public static double Convert(double velocity, VelocityUnit fromVelocity, VelocityUnit toVelocity)
        {
            var conversionFactor = GetVelocityConversionFactor(fromVelocity, toVelocity);

            var convertedVelocity = velocity * conversionFactor;

            return convertedVelocity;
        }

        /// <summary>
        /// Convert mass measurement value from one unit to another
        /// </summary>
        /// <param name="fromMass">from this mass unit</param>
        /// <param name="toMass">to this mass unit</param>
        public static double Convert(double mass, MassUnit fromMass, MassUnit toMass)
        {
            var conversionFactor = GetMassConversionFactor(fromMass, toMass);

            var convertedMass = mass * conversionFactor;

            return convertedMass;
        }

        /// <summary>
        /// Convert density measurement value from one unit to another
        /// </summary>
        /// <param name="fromDensity">from this density unit</param>
        /// <param name="toDensity">to this density unit</param>
        public static double Convert(double density, DensityUnit fromDensity, DensityUnit toDensity)
        {
            double convertedDensity;

            var massConversionFactor = GetMassConversionFactor(fromDensity.MassUnit, toDensity.MassUnit);
            var volumeConversionFactor = GetVolumeConversionFactor(fromDensity.VolumeUnit, toDensity.VolumeUnit);
            // The density factor is the mass factor divided by the volume factor, because the
            // volume unit sits in the denominator. Example: 2 kg/m³ to g/l has a mass factor of
            // 1000 and a volume factor of 1000, so the result stays 2. A volume factor of zero
            // gives infinity or NaN.
            convertedDensity = massConversionFactor / volumeConversionFactor * density;

            return convertedDensity;
        }

        /// <summary>
        /// Convert length measure value from unit to unit
        /// </summary>
        /// <param name="fromLength">from this unit</param>
        /// <param name="toLength">to this unit</param>
        public static double ConvertTo(this LengthUnit fromLength, LengthUnit toLength, double measureValue)
        {
            // The argument order differs from Convert: the receiver is the source unit, and the
            // value comes last.
            return Convert(measureValue, fromLength, toLength);
        }

        /// <summary>
        /// Convert area measure value from unit to unit
        /// </summary>
        /// <param name="fromArea">from this unit</param>
        /// <param name="toArea">to this unit</param>
        public static double ConvertTo(this AreaUnit fromArea, AreaUnit toArea, double measureValue)
        {
            return Convert(measureValue, fromArea, toArea);
        }

        /// <summary>
        /// Convert volume measure value from unit to unit
        /// </summary>
        /// <param name="fromVolume">from this unit</param>
        /// <param name="toVolume">to this unit</param>
        public static double ConvertTo(this VolumeUnit fromVolume, VolumeUnit toVolume, double measureValue)
        {
            return Convert(measureValue, fromVolume, toVolume);
        }

        /// <summary>
        /// Convert velocity value from unit to unit
        /// </summary>
        /// <param name="fromVelocity">from this unit</param>
        /// <param name="toVelocity">to this unit</param>
        public static double ConvertTo(this VelocityUnit fromVelocity, VelocityUnit toVelocity, double velocity)
        {
            return Convert(velocity, fromVelocity, toVelocity);
        }

        /// <summary>
        /// Convert mass value from unit to unit.
        /// </summary>
        /// <param name="fromMass">from this unit</param>
        /// <param name="toMass">to this unit</param>
        public static double ConvertTo(this MassUnit fromMass, MassUnit toMass, double mass)
        {
            return Convert(mass, fromMass, toMass);
        }

        /// <summary>
        /// Convert density value from unit to unit
        /// </summary>
        /// <param name="from">from this unit</param>
        /// <param name="to">to this unit</param>
        public static double ConvertTo(this DensityUnit from, DensityUnit to, double density)
        {
            // This relies on the density overload, which scales mass and volume separately.
            return Convert(density, from, to);
        }

        /// <summary>
        /// Calculates the mass of measurement, given this volume and relative density. 
        /// </summary>
        /// <param name="sourceDensityUnit">Measurement system used for density. Density measurements are relative, depending on mass and volume units used.</param>
        /// <param name="sourceVolume">volume</param>
        /// <param name="sourceDensity">density related to volume</param>
        /// <param name="resultMassUnit">the unit to return result in</param>
        /// <returns>mass in respective unit</returns>
        public static double ConvertToMass(this VolumeUnit sourceVolumeUnit, DensityUnit sourceDensityUnit, double sourceVolume, double sourceDensity, MassUnit resultMassUnit)
        {
            // The volume has to be in the density's own volume unit before it is multiplied.
            // Otherwise the product mixes two unrelated units and comes out scaled wrong.
            var convertedVolume = sourceVolumeUnit.ConvertTo(sourceDensityUnit.VolumeUnit, sourceVolume);
            // The product is in the density's mass unit. The next step only rescales that mass
            // into resultMassUnit.
            var mass = convertedVolume * sourceDensity;
            var convertedMass = sourceDensityUnit.MassUnit.ConvertTo(resultMassUnit, mass);

            return convertedMass;
        }

        #endregion

        #region Unit Abbreviation

        public static string Abbreviation(this AreaUnit unit)
        {
            // The indexer throws KeyNotFoundException for a value outside the enum's defined
            // members, for example a value cast from an int.
            return AreaUnitAbbrLookup[unit];
        }

        public static string Abbreviation(this LengthUnit unit)
        {
            return LengthUnitAbbrLookup[unit];
        }

        public static string Abbreviation(this VolumeUnit unit)
        {
            return VolumeUnitAbbrLookup[unit];
        }

        public static string Abbreviation(this VelocityUnit unit)
        {
            return VelocityUnitAbbrLookup[unit];
        }

        public static string Abbreviation(this MassUnit unit)
        {
            return MassUnitAbbrLookup[unit];
        }

        public static string Abbreviation(this DensityUnit unit)
        {
            // The result is built as mass/volume from the two component abbreviations. Either
            // component throws if it is not a defined enum value.
            return $"{MassUnitAbbrLookup[unit.MassUnit]}/{VolumeUnitAbbrLookup[unit.VolumeUnit]}";
        }

        #endregion

        #region Conversion factor

        public static double GetLengthToDefaultConversionFactor(this LengthUnit measurementSystem)
        {
            // This is the multiplier from this unit to the default length unit. It throws
            // KeyNotFoundException for an undefined enum value.
            return LengthToDefaultConversionFactorLookup[measurementSystem];
        }

        public static double GetAreaToDefaultConversionFactor(this AreaUnit unit)
        {
            return AreaToDefaultConversionFactorLookup[unit];
        }

        public static double GetVolumeToDefaultConversionFactor(this VolumeUnit unit)
        {
            return VolumeToDefaultConversionFactorLookup[unit];
        }

        /// <summary>
        /// The name says metric, but the stored value is the attribute's to-default factor.
        /// </summary>
        public static double GetVelocityConversionToMetricFactor(this VelocityUnit unit)
        {
            return VelocityToDefaultConversionFactorLookup[unit];
        }

        /// <summary>
        /// The name says metric, but the stored value is the attribute's to-default factor.
        /// </summary>
        public static double GetMassConversionToMetricFactor(this MassUnit unit)
        {
            return MassToDefaultConversionFactorLookup[unit];
        }

        #endregion

        #region Other

        public static bool IsImperial(this MeasurementSystem measurementSystem)
        {
            // Only the two imperial variants count. Every other system, including unknown values,
            // returns false.
            return measurementSystem == MeasurementSystem.ImperialUS
                   || measurementSystem == MeasurementSystem.ImperialIntl;
        }

        #endregion

        #region Lookup buildup

        private static void BuildupLengthUnitAbbrLookup()
        {
            // Enum.GetValues returns every defined value, including aliases that share a number. A
            // duplicate value makes Add throw, and that breaks static initialization.
            foreach (LengthUnit unit in Enum.GetValues(typeof(LengthUnit)))
            {
                LengthUnitAbbrLookup.Add(unit, GetUnitAbbrFromAttribute(unit));
            }
        }

        private static void BuildupAreaUnitAbbrLookup()
        {
            foreach (AreaUnit unit in Enum.GetValues(typeof(AreaUnit)))
            {
                AreaUnitAbbrLookup.Add(unit, GetUnitAbbrFromAttribute(unit));
            }
        }

        private static void BuildupVolumeUnitAbbrLookup()
        {
            foreach (VolumeUnit unit in Enum.GetValues(typeof(VolumeUnit)))
            {
                VolumeUnitAbbrLookup.Add(unit, GetUnitAbbrFromAttribute(unit));
            }
        }

        private static void BuildupVelocityUnitAbbrLookup()
        {
            foreach (VelocityUnit unit in Enum.GetValues(typeof(VelocityUnit)))
            {
                VelocityUnitAbbrLookup.Add(unit, GetUnitAbbrFromAttribute(unit));
            }
        }

        private static void BuildupMassUnitAbbrLookup()
        {
            foreach (MassUnit unit in Enum.GetValues(typeof(MassUnit)))
            {
                MassUnitAbbrLookup.Add(unit, GetUnitAbbrFromAttribute(unit));
            }
        }

        private static void BuildupLengthToDefaultConversionFactorLookup()
        {
            foreach (LengthUnit unit in Enum.GetValues(typeof(LengthUnit)))
            {
                LengthToDefaultConversionFactorLookup.Add(unit, GetToDefaultConversionFactorFromAttribute(unit));
            }
        }

        private static void BuildupAreaToDefaultConversionFactorLookup()
        {
            foreach (AreaUnit unit in Enum.GetValues(typeof(AreaUnit)))
            {
                AreaToDefaultConversionFactorLookup.Add(unit, GetToDefaultConversionFactorFromAttribute(unit));
            }
        }

        private static void BuildupVolumeToDefaultConversionFactorLookup()
        {
            foreach (VolumeUnit unit in Enum.GetValues(typeof(VolumeUnit)))
            {
                VolumeToDefaultConversionFactorLookup.Add(unit, GetToDefaultConversionFactorFromAttribute(unit));
            }
        }

        private static void BuildupVelocityToDefaultConversionFactorLookup()
        {
            foreach (VelocityUnit unit in Enum.GetValues(typeof(VelocityUnit)))
            {
                VelocityToDefaultConversionFactorLookup.Add(unit, GetToDefaultConversionFactorFromAttribute(unit));
            }
        }

        private static void BuildupMassToDefaultConversionFactorLookup()
        {
            foreach (MassUnit unit in Enum.GetValues(typeof(MassUnit)))
            {
                MassToDefaultConversionFactorLookup.Add(unit, GetToDefaultConversionFactorFromAttribute(unit));
            }
        }

        #endregion

        #region Attribute reader

        private static string GetUnitAbbrFromAttribute(this Enum unit)
        {
            // This reads the member's attribute. If the attribute is absent, reading Abbr on the
            // result would fail during static initialization.
            var abbr = unit.GetAttributeOfType<UnitAbbrAttribute>().Abbr;
            return abbr;
        }

        private static double GetToDefaultConversionFactorFromAttribute(this Enum unit)
        {
            // Each unit's factor expresses that unit in the kind's default unit. The converters
            // rely on every unit of a kind sharing the same default.
            var factor = unit.GetAttributeOfType<ToDefaultUnitConversionFactorAttribute>().Factor;
            return factor;
        }

        #endregion

        #region Conversion factors

        /// <summary>
        /// Gets the conversion factor from one unit to another
        /// </summary>
        /// <param name="fromLength">from length</param>
        /// <param name="toLength">to length</param>
        /// <returns>length conversion factor</returns>
        private static double GetLengthConversionFactor(LengthUnit fromLength, LengthUnit toLength)
        {
            var fromFactor = fromLength.GetLengthToDefaultConversionFactor();
            var toFactor = toLength.GetLengthToDefaultConversionFactor();
            // The factor reaches the target in two steps: the source unit goes to the default
            // unit, and the default unit goes to the target unit. Example: with from = 0.3048 and
            // to = 1, the factor is 0.3048, so 10 becomes 3.048. A zero toFactor gives infinity or
            // NaN. Nothing here throws.
            var conversionFactor = fromFactor / toFactor;

            return conversionFactor;
        }

        /// <summary>
        /// Gets the conversion factor from one unit to another
        /// </summary>
        /// <param name="fromUnit">from unit</param>
        /// <param name="destinationUnit">to unit</param>
        /// <returns>area conversion factor</returns>
        private static double GetAreaConversionFactor(AreaUnit fromUnit, AreaUnit destinationUnit)
        {
            var fromFactor = fromUnit.GetAreaToDefaultConversionFactor();
            var toFactor = destinationUnit.GetAreaToDefaultConversionFactor();
            var conversionFactor = fromFactor / toFactor;

            return conversionFactor;
        }

        /// <summary>
        /// Gets the conversion factor from one unit to another
        /// </summary>
        /// <param name="fromUnit">from unit</param>
        /// <param name="destinationUnit">to unit</param>
        /// <returns>volume conversion factor</returns>
        private static double GetVolumeConversionFactor(VolumeUnit fromUnit, VolumeUnit destinationUnit)
        {
            var fromFactor = fromUnit.GetVolumeToDefaultConversionFactor();
            var toFactor = destinationUnit.GetVolumeToDefaultConversionFactor();
            var conversionFactor = fromFactor / toFactor;

            return conversionFactor;
        }

        /// <summary>
        /// Get conversion factor for two velocity units
        /// </summary>
        /// <param name="fromVelocity">from velocity unit</param>
        /// <param name="toVelocity">to velocity unit</param>
        /// <returns>conversion factor</returns>
        private static double GetVelocityConversionFactor(VelocityUnit fromVelocity, VelocityUnit toVelocity)
        {
            var fromFactor = fromVelocity.GetVelocityConversionToMetricFactor();
            var toFactor = toVelocity.GetVelocityConversionToMetricFactor();
            var conversionFactor = fromFactor / toFactor;

            return conversionFactor;
        }

        /// <summary>
        /// Get conversion factor for two mass units
        /// </summary>
        /// <param name="fromMass">from mass unit</param>
        /// <param name="toMass">to mass unit</param>
        /// <returns>conversion factor</returns>
        private static double GetMassConversionFactor(MassUnit fromMass, MassUnit toMass)
        {
            var fromFactor = fromMass.GetMassConversionToMetricFactor();
            var toFactor = toMass.GetMassConversionToMetricFactor();
            var conversionFactor = fromFactor / toFactor;

            return conversionFactor;
        }

        #endregion
    }
}
