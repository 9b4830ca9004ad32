/*
 * Immutable triple of Angle values, compared component by component. Equality is exact on all
 * three angles, while WithinTolerance accepts a tolerance given either as a number or as an Angle
 * and requires every component to pass. IsUndefined reports a triad whose ordinate is NaN in any
 * component.
 */
using System;

internal struct Triad : IEquatable<Triad>
{
    public readonly Angle First;
    public readonly Angle Second;
    public readonly Angle Third;

    public Triad(Angle first, Angle second, Angle third)
    {
        this.First = first;
        this.Second = second;
        this.Third = third;
    }

    public static bool operator ==(Triad a, Triad b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(Triad a, Triad b)
    {
        return !a.Equals(b);
    }

    public bool IsUndefined()
    {
        // One NaN ordinate is enough to make the whole triad undefined.
        return double.IsNaN(this.First.Ordinate) || double.IsNaN(this.Second.Ordinate) || double.IsNaN(this.Third.Ordinate);
    }

    public bool WithinTolerance(Triad other, double tolerance)
    {
        // Negative numeric tolerances throw; the Angle overload below performs no such check.
        if (tolerance < 0.0)
            throw new ArgumentException($"{nameof(tolerance)} cannot be negative");
        return this.First.IsWithin(other.First, tolerance) && this.Second.IsWithin(other.Second, tolerance) && this.Third.IsWithin(other.Third, tolerance);
    }

    public bool WithinTolerance(Triad other, Angle tolerance)
    {
        return this.First.IsWithin(other.First, tolerance) && this.Second.IsWithin(other.Second, tolerance) && this.Third.IsWithin(other.Third, tolerance);
    }

    public bool Equals(Triad other)
    {
        return this.First.Equals(other.First) && this.Second.Equals(other.Second) && this.Third.Equals(other.Third);
    }

    public override bool Equals(object obj)
    {
        // Null or any non-Triad object compares unequal.
        if (!(obj is Triad triad))
            return false;
        return this.Equals(triad);
    }

    public override int GetHashCode()
    {
        // Hashes the concatenated text of the three angles, so equal triads hash alike only when
        // equal angles format to the same text.
        return $"{this.First}{this.Second}{this.Third}".GetHashCode();
    }
}
