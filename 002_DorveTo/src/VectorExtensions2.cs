using System;

/// <summary>
/// Extension methods for three-dimensional vectors.
/// </summary>
internal static class VectorExtensions2
{
  /// <summary>
  /// I am the vector rotated by an angle about a center.
  /// </summary>
  public static Vector33 RotateAbout(this IPoint3D me, IPoint3D center, Angle omega)
  {
    // The rotation is done through a matrix built from the angle and the center.
    var i = TransformExtensions.CreateMatrix(omega, center);
    var o = TransformExtensions.Transform(i, me);
    return o;
  }

  /// <summary>
  /// View me as a geometry point.
  /// </summary>
  public static Vector32 ToPoint3(this IPoint3D me)
  {
    return new Vector32(me.X, me.Y, me.Z);
  }

  /// <summary>
  /// View me as a geometry point.
  /// </summary>
  public static Vector2D ToPoint2(this IPoint3D me)
  {
    return new Vector2D(me.X, me.Y);
  }

  /// <summary>
  /// I am this vector scaled by some factor.
  /// </summary>
  public static Vector33 Scale(this IPoint3D me, double factor)
  {
    return new Vector33(factor * me.X, factor * me.Y, factor * me.Z);
  }

  /// <summary>
  /// Ensure that I am a unit vector.
  /// </summary>
  public static Direction3D ToUnitVector(this IPoint3D me)
  {
    Direction3D result;
    // A value that is already a Direction3D is returned as is, without renormalizing.
    if (me is Direction3D)
    {
      result = (Direction3D)me;
    }
    else
    {
      result = Direction3D.Create(me.X, me.Y, me.Z);
    }

    return result;
  }

  /// <summary>
  /// Try to construct me from this position vector.
  /// </summary>
  public static Direction3D? TryToUnitVector(this IPoint3D me)
  {
    Direction3D? result;
    if (me is Direction3D)
    {
      result = (Direction3D)me;
    }
    else
    {
      result = Direction3D.TryCreate(me.X, me.Y, me.Z);
    }

    return result;
  }

  /// <summary>
  /// I am my projection onto the direction of the destination.
  /// </summary>
  public static Vector33 ProjectOnto(this IPoint3D me, IPoint3D destination)
  {
    var axis = destination.ToUnitVector();
    // The dot product with a unit axis is the signed length along it, so a negative value gives a
    // projection pointing away from the destination.
    var offaxis = me.Dot(axis);
    var destinationpart = axis.Scale(offaxis);
    return destinationpart;
  }

  /// <summary>
  /// Intersect me with the given facet.
  /// </summary>
  public static Measurement2 Intersect(this IPoint3D me, Facet other)
  {
    var planonly = other;
    var result = FacetFactory.ProjectDirection(planonly, me);
    return result;
  }

  /// <summary>
  /// Check if our directions are parallel or opposite within the given tolerance.
  /// </summary>
  public static bool AreCoincident(this IPoint3D me, IPoint3D other, double epsilon)
  {
    var a = me.ToUnitVector();
    var b = other.ToUnitVector();
    // The absolute value of the dot product lets opposite directions count too. A result of 0
    // means exactly parallel or antiparallel.
    var dif = Math.Abs(1.0 - Math.Abs(a.Dot(b)));
    return dif <= epsilon;
  }

  /// <summary>
  /// Check if our directions are parallel or opposite within the given angle.
  /// </summary>
  public static bool IsWithinAngle(this IPoint3D me, IPoint3D other, Angle epsilon)
  {
    var cw = me.AngularDistance(other);
    // The smaller of the angle and its supplement is used, so 170 degrees is measured as 10
    // degrees away.
    var ccw = Angle.FromDegrees(180) - cw;
    return (cw < ccw ? cw : ccw) < epsilon;
  }

  /// <summary>
  /// Check if the vectors are basically perpendicular.
  /// </summary>
  public static bool IsPerpendicular(this IPoint3D me, IPoint3D alt, double epsilon)
  {
    var a = me.ToUnitVector();
    var b = alt.ToUnitVector();
    return Math.Abs(a.Dot(b)) < epsilon;
  }

  /// <summary>
  /// Compute the dot product of two vectors.
  /// </summary>
  public static double Dot(this IPoint3D me, IPoint3D v)
  {
    return (me.X * v.X) + (me.Y * v.Y) + (me.Z * v.Z);
  }

  /// <summary>
  /// Compute the dot product of two vectors.
  /// </summary>
  public static double Dot(this Direction3D me, Direction3D v)
  {
    var a = (me.X * v.X) + (me.Y * v.Y) + (me.Z * v.Z);
    // Clamping keeps rounding from pushing unit dot products just outside [-1, 1], which would
    // make Math.Acos return NaN.
    return Math.Max(-1.0, Math.Min(a, 1.0));
  }

  /// <summary>
  /// Compute the cross product of two vectors.
  /// </summary>
  public static Vector33 Cross(this IPoint3D me, IPoint3D v)
  {
    var x = ((me.Y * v.Z) - (me.Z * v.Y));
    var y = ((me.Z * v.X) - (me.X * v.Z));
    var z = ((me.X * v.Y) - (me.Y * v.X));
    return new Vector33(x, y, z);
  }

  /// <summary>
  /// Compute the signed angle between my direction and the middle direction, as seen around the third direction.
  /// </summary>
  public static Angle DihedralAngle(this IPoint3D me, IPoint3D mid, IPoint3D pnt)
  {
    var fr = me.ToUnitVector();
    var mi = mid.ToUnitVector();
    var to = pnt.ToUnitVector();
    // A start or middle direction along the viewing axis has no projection in the plane, so the
    // angle is undefined.
    if (fr.AreCoincident(to, 1e-10))
    {
      throw new ArgumentException(StringResolver.ResolveString(-1973033180));
    }

    if (mi.AreCoincident(to, 1e-10))
    {
      throw new ArgumentException(StringResolver.ResolveString(-1973033180));
    }

    var me2 = new Facet(new Vector32(0, 0, 0), to);
    var me3 = fr.Intersect(me2).Bounds;
    var so3 = mi.Intersect(me2).Bounds;
    var dot = me3.Dot(so3);
    // These shortcuts return exact 0 and pi near the ends, where Math.Acos is least precise.
    if (Math.Abs(dot - 1) < 1e-15)
    {
      return Angle.FromRadians(0);
    }

    if (Math.Abs(dot + 1) < 1e-15)
    {
      return Angle.FromRadians(Math.PI);
    }

    var cw = Math.Acos(dot);
    // The sign comes from which way the cross product points relative to the plane's axis, which
    // makes the result signed.
    return Angle.FromRadians(Math.Sign(me2.Normal.Dot(me3.Cross(so3))) * cw);
  }

  /// <summary>
  /// Compute the angle between my direction and another.
  /// </summary>
  public static Angle AngularDistance(this IPoint3D me, IPoint3D alt)
  {
    var down = me.ToUnitVector();
    var upper = alt.ToUnitVector();
    // The result lies in [0, pi] and never carries a sign.
    var f = Math.Acos(down.Dot(upper));
    return Angle.FromRadians(f);
  }
}
