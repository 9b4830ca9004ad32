/*
 * Immutable value object for a vertical (height) coordinate system, holding its WKT text, vertical
 * datum name, unit system, EPSG code, name and usage area. Unlike the horizontal system it has no
 * type or axes, and its equality takes in the datum name, usage area and usage description too.
 * The Equals overloads, the hash and the operators share one comparison, so equal instances behave
 * the same as dictionary keys and with ==.
 */
namespace DorveTo.Core.Common.Domain.CoordinateSystem {
    using System;
    using DorveTo.Core.Resources;
    using DorveTo.Core.Common.Domain.MeasurementSystem;
internal class VerticalCoordinateSystem : IEquatable<VerticalCoordinateSystem>{
        private readonly string _name;
        private readonly MeasurementSystem _measurementSystem;
        private readonly string _wkt;
        private readonly string _verticalDatumName;
        private readonly int _epsg;
        private readonly GeographicBBox _usageArea;
        private readonly string _usageDescription;

        public VerticalCoordinateSystem(string wkt, string verticalDatumName, MeasurementSystem measurementSystem, int epsg, string name, GeographicBBox usageArea, string usageDescription) {
            _name = name;
            _wkt = wkt;
            _verticalDatumName = verticalDatumName;
            _measurementSystem = measurementSystem;
            _epsg = epsg;
            _usageArea = usageArea;
            _usageDescription = usageDescription;
        }

        /// <summary>
        /// There is no local case here, so the description always includes the EPSG code through
        /// the localized format.
        /// </summary>
        public string Description {
            get { return string.Format(I18N.CoordinateSystemDescription, Name, Epsg); }
        }

        public string Name {
            get { return _name; }
        }

        public MeasurementSystem MeasurementSystem {
            get { return _measurementSystem; }
        }

        public string Wkt {
            get { return _wkt; }
        }

        public string VerticalDatumName {
            get { return _verticalDatumName; }
        }

        public int Epsg {
            get { return _epsg; }
        }

        public GeographicBBox UsageArea {
            get { return _usageArea; }
        }

        public string UsageDescription {
            get { return _usageDescription; }
        }

        /// <summary>
        /// Equality is decided by comparing each field value. Every field in the hash, including
        /// usage area and description, takes part in the comparison.
        /// </summary>
        public bool Equals(VerticalCoordinateSystem other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // The static Equals calls let a null measurement system or usage area on both sides
            // count as a match rather than throwing.
            return string.Equals(Description, other.Description)
                && Equals(MeasurementSystem, other.MeasurementSystem)
                && string.Equals(Wkt, other.Wkt)
                && Epsg == other.Epsg
                && string.Equals(VerticalDatumName, other.VerticalDatumName)
                && Equals(UsageArea, other.UsageArea)
                && string.Equals(UsageDescription, other.UsageDescription);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            // An exact type match is required, so derived types never compare equal to this class.
            if (obj.GetType() != GetType()) {
                return false;
            }

            return Equals((VerticalCoordinateSystem)obj);
        }

        public override int GetHashCode() {
            // Unchecked lets the repeated multiply by 397 wrap on overflow instead of raising an
            // exception under checked builds.
            unchecked {
                var hashCode = (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ MeasurementSystem.GetHashCode();
                hashCode = (hashCode * 397) ^ (Wkt != null ? Wkt.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Epsg;
                hashCode = (hashCode * 397) ^ (VerticalDatumName != null ? VerticalDatumName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ UsageArea.GetHashCode();
                hashCode = (hashCode * 397) ^ (UsageDescription != null ? UsageDescription.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// object.Equals handles nulls first: two nulls are equal and a single null is not.
        /// Otherwise it defers to the virtual Equals(object).
        /// </summary>
        public static bool operator ==(VerticalCoordinateSystem left, VerticalCoordinateSystem right) {
            return Equals(left, right);
        }

        public static bool operator !=(VerticalCoordinateSystem left, VerticalCoordinateSystem right) {
            return !Equals(left, right);
        }
    }
}
