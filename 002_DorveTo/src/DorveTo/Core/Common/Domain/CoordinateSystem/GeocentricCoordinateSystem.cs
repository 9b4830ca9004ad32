/*
 * Value object for a geocentric coordinate system, made of a text definition, a measurement
 * system, an integer code and a name. Equality requires all four to match, and the strings are
 * compared ordinally by value. The object override rejects null and other runtime types before
 * delegating to the typed Equals. The operators route through object.Equals, so null operands
 * compare without throwing.
 */
using System;
using DorveTo.Core.Common.Domain.MeasurementSystem;

namespace DorveTo.Core.Common.Domain.CoordinateSystem
{
    internal class GeocentricCoordinateSystem : IEquatable<GeocentricCoordinateSystem>
    {
        private readonly string _wkt;
        private readonly MeasurementSystem.MeasurementSystem _measurementSystem;
        private readonly int _epsg;
        private readonly string _name;

        /// <summary>
        /// Arguments are stored as given; null strings are accepted, count as equal to each other
        /// and hash as 0.
        /// </summary>
        public GeocentricCoordinateSystem(string wkt, MeasurementSystem.MeasurementSystem measurementSystem, int epsg, string name)
        {
            _epsg = epsg;
            _name = name;
            _wkt = wkt;
            _measurementSystem = measurementSystem;
        }

        public string Wkt => _wkt;

        public MeasurementSystem.MeasurementSystem MeasurementSystem => _measurementSystem;

        public int Epsg => _epsg;

        public string Name => _name;

        public bool Equals(GeocentricCoordinateSystem other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The measurement system is compared by value; the cast in GetHashCode shows it
            // converts to an int.
            return Wkt == other.Wkt && MeasurementSystem == other.MeasurementSystem && Epsg == other.Epsg && Name == other.Name;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((GeocentricCoordinateSystem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Folds the fields in the same order Equals checks them, multiplying by 397 at
                // each step. Unchecked lets the products wrap on overflow, and the measurement
                // system contributes its integer value.
                return ((((((Wkt != null ? Wkt.GetHashCode() : 0) * 397) ^ (int)MeasurementSystem) * 397) ^ Epsg) * 397) ^ (Name != null ? Name.GetHashCode() : 0);
            }
        }

        public static bool operator ==(GeocentricCoordinateSystem left, GeocentricCoordinateSystem right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(GeocentricCoordinateSystem left, GeocentricCoordinateSystem right)
        {
            return !Equals(left, right);
        }
    }
}
