using System;

/// <summary>
/// I am for angles. I am a double on the inside, but I very carefully limit the things you can do to me.
/// </summary>
[Serializable]
public struct Angle : IComparable<Angle>, IEquatable<Angle>, IFormattable
{
  /// <summary>
  /// I am the raw value. In radians.
  /// </summary>
  public readonly double Ordinate;

  /// <summary>
  /// Private so every Angle is built through a named factory and always holds radians.
  /// </summary>
  private Angle(double angle)
  {
    Ordinate = angle;
  }

  /// <summary>Get me in degrees.</summary>
  public double ToDegrees()
  {
    // Example: an Ordinate of pi gives 180; a radian is about 57.2958 degrees.
    return Ordinate * (180 / Math.PI);
  }

  /// <summary>Compute the tangent of this angle.</summary>
  public double Tangent()
  {
    return Math.Tan(Ordinate);
  }

  public static bool operator ==(Angle a, Angle b)
  {
    return a.Equals(b);
  }

  public static bool operator !=(Angle a, Angle b)
  {
    return !a.Equals(b);
  }

  public static bool operator <(Angle a, Angle b)
  {
    // Ordering compares raw radians with no wrapping, so 350 degrees is greater than -10 degrees
    // although they are the same direction.
    return a.Ordinate < b.Ordinate;
  }

  public static bool operator >(Angle a, Angle b)
  {
    return a.Ordinate > b.Ordinate;
  }

  public static bool operator <=(Angle a, Angle b)
  {
    return a.Ordinate <= b.Ordinate;
  }

  public static bool operator >=(Angle a, Angle b)
  {
    return a.Ordinate >= b.Ordinate;
  }

  // Numeric operators that make sense.
  public static Angle operator *(double a, Angle b)
  {
    return new Angle(a * b.Ordinate);
  }

  public static Angle operator *(Angle a, double b)
  {
    return new Angle(a.Ordinate * b);
  }

  public static Angle operator /(Angle a, double b)
  {
    return new Angle(a.Ordinate / b);
  }

  public static Angle operator +(Angle a, Angle b)
  {
    return new Angle(a.Ordinate + b.Ordinate);
  }

  public static Angle operator -(Angle a, Angle b)
  {
    return new Angle(a.Ordinate - b.Ordinate);
  }

  public static Angle operator -(Angle a)
  {
    return new Angle(-1.00 * a.Ordinate);
  }

  /// <summary>
  /// Make an angle from degrees.
  /// </summary>
  public static Angle FromDegrees(double a)
  {
    // Example: 90 degrees becomes pi/2, about 1.5708 radians.
    return new Angle(a * (Math.PI / 180));
  }

  /// <summary>
  /// Make an angle from the raw radians.
  /// </summary>
  public static Angle FromRadians(double a)
  {
    return new Angle(a);
  }

  /// <summary>
  /// Make an angle from an inverse tangent.
  /// </summary>
  public static Angle FromTangent(double a)
  {
    // The result lies strictly between -90 and 90 degrees.
    return new Angle(Math.Atan(a));
  }

  /// <summary>
  /// Make an angle from degrees minutes and seconds.
  /// </summary>
  public static Angle FromDms(double degrees, double arcmind, double arcseconds)
  {
    // Minutes and seconds are added to the degree magnitude before the sign is applied. Example:
    // (-54, 38, 4.24) gives about -54.6345 degrees, not -53.3655.
    Angle value = FromDegrees(Math.Abs(degrees) + (arcmind / 60.00) + (arcseconds / 3600.00));

    // Only the degrees can signify extreme direction here.
    if (degrees < 0)
    {
      value = -value;
    }

    return value;
  }

  /// <summary>
  /// Wrap the angle.
  /// </summary>
  public static Angle Normalize(Angle angle)
  {
    // The C# remainder keeps the dividend's sign, so -400 becomes -40 and 540 becomes 180. The
    // result lies in [-180, 180], with both ends possible.
    double deg = angle.ToDegrees() % 360.00;
    if (deg > 180)
    {
      return FromDegrees(deg - 360);
    }

    if (deg < -180)
    {
      return FromDegrees(deg + 360);
    }

    return FromDegrees(deg);
  }

  /// <summary>
  /// Parse the string as decimal degrees, or as degrees with optional minutes and seconds like 54°38'04.24".
  /// </summary>
  public static Angle? ParseAngle(string s)
  {
    s = s.Trim();
    // Text holding the degree marker is read as degrees, minutes and seconds. Other text is read
    // as plain decimal degrees.
    if (s.Contains(StringResolver.ResolveString(-1973033299)))
    {
      Angle? result = null;
      var parts = s.Split('°');
      if (parts.Length >= 1)
      {
        if (double.TryParse(parts[0].Trim(), out double degrees))
        {
          var minutes = 0.0;
          var seconds = 0.0;

          // Indexing parts[1] works because the text contains the marker, so the split always
          // gives at least two parts.
          var ss = parts[1].Split('\'');
          // If the minutes do not parse, seconds are skipped and the degrees are still used. An
          // empty minutes part falls into this case.
          if (ss.Length >= 1 && double.TryParse(ss[0].Trim(), out minutes))
          {
            if (ss.Length == 2)
            {
              // The result of this parse is ignored. Unparsable seconds leave the value at zero.
              double.TryParse(ss[1].Trim(new[] { '\'', '"', ' ' }), out seconds);
            }
          }

          result = FromDms(degrees, minutes, seconds);
        }
      }

      // Null is returned only when the degree part itself does not parse.
      return result;
    }
    else
    {
      if (double.TryParse(s, out double d))
      {
        return FromDegrees(d);
      }
    }

    return null;
  }

  /// <summary>Format as decimal degrees.</summary>
  public override string ToString()
  {
    return ToString(null, System.Globalization.NumberFormatInfo.CurrentInfo);
  }

  /// <summary>Format as decimal degrees, for programmatic output.</summary>
  public string Format(string format)
  {
    return ToString(format, System.Globalization.NumberFormatInfo.CurrentInfo);
  }

  /// <summary>Format as decimal degrees with the given provider.</summary>
  public string Format(IFormatProvider provider)
  {
    return ToString(null, System.Globalization.NumberFormatInfo.GetInstance(provider));
  }

  /// <summary>Format as decimal degrees, be explicit.</summary>
  public string ToString(string format, IFormatProvider provider)
  {
    // The degree marker is always appended, so ParseAngle can read this output back.
    return ToDegrees().ToString(format, provider) + StringResolver.ResolveString(-1973033299);
  }

  /// <summary>Order me.</summary>
  public int CompareTo(Angle other)
  {
    return Ordinate.CompareTo(other.Ordinate);
  }

  /// <summary>Check if I'm within the given range of the given value.</summary>
  public bool IsWithin(Angle other, double ranje)
  {
    // The test is strict: a difference exactly equal to ranje counts as outside. There is no
    // wrapping, so 359 degrees and 1 degree are far apart here.
    return Math.Abs(Ordinate - other.Ordinate) < ranje;
  }

  /// <summary>Check if I'm within the given range of the given value.</summary>
  public bool IsWithin(Angle other, Angle ranje)
  {
    return Math.Abs(Ordinate - other.Ordinate) < ranje.Ordinate;
  }

  /// <summary>Check if I'm equal to the given other value.</summary>
  public bool Equals(Angle other)
  {
    // Exact bitwise-level double equality is used, so values that differ only by rounding are
    // unequal. NaN equals NaN here, while the == operator calls this method and so agrees.
    return Ordinate.Equals(other.Ordinate);
  }

  /// <summary>Check if I'm equal to the given object.</summary>
  public override bool Equals(object obj)
  {
    if (obj is Angle)
    {
      var box = (Angle)obj;
      return Equals(box);
    }

    return false;
  }

  /// <summary>Get a hashcode for me.</summary>
  public override int GetHashCode()
  {
    return HashCombiner.Combine(Ordinate);
  }
}
