/*
 * Immutable value object for a horizontal coordinate system, holding its WKT text, EPSG code,
 * type, unit system, usage area and description, and X/Y axes, all set once by the constructor.
 * Equality is a field-by-field value comparison that leaves out the usage area, usage description
 * and axes, so two instances that differ only there count as equal. The two Equals overloads, the
 * hash and the == and != operators all rest on the same comparison, so they agree for dictionary
 * keys, sets and operator use.
 */
namespace DorveTo.Core.Common.Domain.CoordinateSystem {
    using System;
    using DorveTo.Core.Resources;
    using DorveTo.Core.Common.Domain.MeasurementSystem;
    [Serializable]
internal class HorizontalCoordinateSystem : IEquatable<HorizontalCoordinateSystem> {
        private readonly string _name;
        private readonly MeasurementSystem? _measurementSystem;
        private readonly string _wkt;
        private readonly int _epsg;
        private readonly HorizontalCoordinateSystemType _type;
        private readonly GeographicBBox _usageArea;
        private readonly string _usageDescription;
        private readonly CoordinateSystemAxisX _axisX;
        private readonly CoordinateSystemAxisY _axisY;

        public HorizontalCoordinateSystem(string wkt, MeasurementSystem? measurementSystem, int epsg, HorizontalCoordinateSystemType type, string name, GeographicBBox usageArea, string usageDescription, CoordinateSystemAxisX axisX, CoordinateSystemAxisY axisY) {
            _name = name;
            _wkt = wkt;
            _measurementSystem = measurementSystem;
            _epsg = epsg;
            _type = type;
            _usageArea = usageArea;
            _usageDescription = usageDescription;
            _axisX = axisX;
            _axisY = axisY;
        }

        /// <summary>
        /// Local systems show only their name. Every other type is formatted through the localized
        /// resource with the name and the EPSG code.
        /// </summary>
        public string Description {
            get {
                if (Type == HorizontalCoordinateSystemType.Local) return Name;
                return string.Format(I18N.CoordinateSystemDescription, Name, Epsg);
            }
        }

        public string Name {
            get { return _name; }
        }

        public MeasurementSystem? MeasurementSystem {
            get { return _measurementSystem; }
        }

        public string Wkt {
            get { return _wkt; }
        }

        public int Epsg {
            get { return _epsg; }
        }

        public HorizontalCoordinateSystemType Type {
            get { return _type; }
        }

        public GeographicBBox UsageArea {
            get { return _usageArea; }
        }

        public string UsageDescription {
            get { return _usageDescription; }
        }

        public CoordinateSystemAxisX AxisX {
            get { return _axisX; }
        }

        public CoordinateSystemAxisY AxisY {
            get { return _axisY; }
        }

        /// <summary>
        /// Compares the display description rather than the raw name, so for non-local systems the
        /// EPSG code takes part twice, once in the text and once directly.
        /// </summary>
        public bool Equals(HorizontalCoordinateSystem other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return string.Equals(Description, other.Description) && MeasurementSystem == other.MeasurementSystem && string.Equals(Wkt, other.Wkt) && Epsg == other.Epsg && Type == other.Type;
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance even when every compared field matches.
            if (obj.GetType() != GetType()) {
                return false;
            }

            return Equals((HorizontalCoordinateSystem)obj);
        }

        /// <summary>
        /// The hash takes the same fields as Equals, so instances that Equals reports as equal hash
        /// alike.
        /// </summary>
        public override int GetHashCode() {
            // Multiplying by 397 can overflow for large hashes. The unchecked block lets the value
            // wrap instead of throwing when the build uses checked arithmetic.
            unchecked {
                var hashCode = (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ MeasurementSystem.GetHashCode();
                hashCode = (hashCode * 397) ^ (Wkt != null ? Wkt.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Epsg;
                hashCode = (hashCode * 397) ^ (int)Type;
                return hashCode;
            }
        }

        /// <summary>
        /// The static object.Equals returns true when both sides are null and false when only one
        /// is. Otherwise it calls the virtual Equals(object) above, so the operator never throws on
        /// null operands.
        /// </summary>
        public static bool operator ==(HorizontalCoordinateSystem left, HorizontalCoordinateSystem right) {
            return Equals(left, right);
        }

        public static bool operator !=(HorizontalCoordinateSystem left, HorizontalCoordinateSystem right) {
            return !Equals(left, right);
        }
    }
}
