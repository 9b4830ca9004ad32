using System;
using System.Globalization;

/// <summary>
/// Represents a measurement given by an origin and a unit direction.
/// </summary>
[Serializable]
internal struct Measurement2 : IEquatable<Measurement2>, IFormattable
{
    public readonly Vector32 Origin;
    public readonly Direction3D Bounds;

    /// <summary>
    /// Initializes a new instance of the <see cref="Measurement2"/> struct.
    /// </summary>
    /// <param name="origin">
    /// The measurement's origin.
    /// </param>
    /// <param name="direction">
    /// The measurement's direction, which is normalized to a unit vector.
    /// </param>
    public Measurement2(Vector32 origin, IPoint3D direction)
    {
        Origin = origin;
        Bounds = VectorExtensions2.ToUnitVector(direction);
    }

    /// <summary>
    /// Determines whether a given measurement is equal to another.
    /// </summary>
    /// <param name="left">
    /// The left measurement.
    /// </param>
    /// <param name="right">
    /// The right measurement.
    /// </param>
    /// <returns>
    /// Whether the two measurements are equal.
    /// </returns>
    public static bool operator ==(Measurement2 left, Measurement2 right) => left.Equals(right);

    /// <summary>
    /// Determines whether a given measurement is not equal to another.
    /// </summary>
    /// <param name="left">
    /// The left measurement.
    /// </param>
    /// <param name="right">
    /// The right measurement.
    /// </param>
    /// <returns>
    /// Whether the two measurements are not equal.
    /// </returns>
    public static bool operator !=(Measurement2 left, Measurement2 right) => !left.Equals(right);

    /// <summary>
    /// Finds the origin of the measurement on a given facet.
    /// </summary>
    /// <param name="facet">
    /// The facet.
    /// </param>
    /// <returns>
    /// The origin, if any.
    /// </returns>
    public Vector32? FindOrigin(Facet facet)
    {
        return FacetFactory.IntersectRay(facet, this, 1.401298464324817E-45);
    }

    /// <summary>
    /// Determines whether the measurement's direction coincides with another's.
    /// </summary>
    /// <param name="other">
    /// The other measurement.
    /// </param>
    /// <param name="tolerance">
    /// The tolerance.
    /// </param>
    /// <returns>
    /// Whether the directions coincide.
    /// </returns>
    public bool IsNear(Measurement2 other, double tolerance)
    {
        return VectorExtensions2.AreCoincident(Bounds, other.Bounds, tolerance);
    }

    /// <summary>
    /// Determines whether both the direction and the origin of the measurement are within a tolerance of another's.
    /// </summary>
    /// <param name="other">
    /// The other measurement.
    /// </param>
    /// <param name="tolerance">
    /// The tolerance.
    /// </param>
    /// <returns>
    /// Whether the measurements are within the tolerance of each other.
    /// </returns>
    public bool IsWithin(Measurement2 other, double tolerance)
    {
        if (Bounds.IsWithin(other.Bounds, tolerance)) {
            return Origin.IsNear(other.Origin, tolerance);
        }

        return false;
    }

    /// <summary>
    /// Determines whether the measurement is equal to another.
    /// </summary>
    /// <param name="other">
    /// The other measurement.
    /// </param>
    /// <returns>
    /// Whether the measurements are equal.
    /// </returns>
    public bool Equals(Measurement2 other)
    {
        if (Bounds.Equals(other.Bounds)) {
            return Origin.Equals(other.Origin);
        }

        return false;
    }

    /// <summary>
    /// Determines whether the measurement is equal to another.
    /// </summary>
    /// <param name="obj">
    /// The other measurement.
    /// </param>
    /// <returns>
    /// Whether the measurements are equal.
    /// </returns>
    public override bool Equals(object? obj)
    {
        if (obj is Measurement2 measurement) {
            return Equals(measurement);
        }

        return false;
    }

    /// <summary>
    /// Gets the measurement's hash code.
    /// </summary>
    /// <returns>
    /// The hash code.
    /// </returns>
    public override int GetHashCode() => HashCombiner.Combine(Origin, Bounds);

    /// <summary>
    /// Gets the measurement as a string.
    /// </summary>
    /// <returns>
    /// The measurement as a string.
    /// </returns>
    public override string ToString()
    {
        return ToString(null, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Gets the measurement as a string.
    /// </summary>
    /// <param name="format">
    /// An indication of how to format the measurement.
    /// </param>
    /// <param name="formatProvider">
    /// An indication of how to format the measurement's composite parts.
    /// </param>
    /// <returns>
    /// The measurement as a string.
    /// </returns>
    public string ToString(string? format, IFormatProvider? formatProvider)
    {
        var template = StringResolver.ResolveString(-1973029594);
        var origin = Origin.ToString(format, formatProvider);
        var bounds = Bounds.ToString(format, formatProvider);
        return string.Format(template, origin, bounds);
    }
}
