using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Runtime.InteropServices;

/// <summary>
/// Representation of a 2-Dimensional Directional Unit Vector.</summary>
/// <remarks>
/// <para>
/// This structure behaves like a 2-dimensional vector, but always represents a normal direction
/// in 2D space, containing X and Y axis values. It can be used to easily make calculations with
/// directions rather than vectors.
/// </para></remarks>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public readonly struct UnitVector2 : IEquatable<UnitVector2>, IEquatable<Vector2D>, IFormattable, IScaleProvider
{
	private readonly double _x;
	private readonly double _y;

	/// <summary>
	/// Private so every instance comes from a normalizing factory, the axis constants or a rotation
	/// or negation of a unit vector, which keeps the length at one.
	/// </summary>
	private UnitVector2(double x, double y)
	{
		_x = x;
		_y = y;
	}

	/// <summary>
	/// Cached axis directions; returning these avoids re-normalizing exact values such as (1, 0).
	/// </summary>
	private static readonly UnitVector2 _xAxis = new UnitVector2(1d, 0d);
	private static readonly UnitVector2 _yAxis = new UnitVector2(0d, 1d);

	#region Public Static Creation Methods
	/// <summary>
	/// Get X Axis Direction.</summary>
	/// <returns>
	/// X Axis Direction.</returns>
	public static UnitVector2 GetUnitX()
	{
		return _xAxis;
	}

	/// <summary> 
	/// Get Y Axis Direction.</summary>
	/// <returns>
	/// Y Axis Direction.</returns>
	public static UnitVector2 GetUnitY()
	{
		return _yAxis;
	}
	#endregion

	#region Components
	/// <summary>
	/// X Axis Component.</summary>
	public double GetScaleX()
	{
		return _x;
	}

	/// <summary>
	/// Y Axis Component.</summary>
	public double GetScaleY()
	{
		return _y;
	}

	/// <summary>
	/// Direction rotated a quarter turn clockwise.</summary>
	public UnitVector2 Right
	{
		get
		{
			// Swapping components and negating one keeps the length unchanged, so no normalization
			// is needed: (0.6, 0.8) becomes (0.8, -0.6).
			return new UnitVector2(GetScaleY(), -GetScaleX());
		}
	}

	/// <summary>
	/// Direction rotated a quarter turn counter-clockwise.</summary>
	public UnitVector2 Left
	{
		get
		{
			// Mirror of Right: (0.6, 0.8) becomes (-0.8, 0.6), and Left of a direction is always
			// the negation of its Right.
			return new UnitVector2(-GetScaleY(), GetScaleX());
		}
	}

	/// <summary>
	/// Z Axis Component; always one.</summary>
	public double GetScaleZ()
	{
		// Always one, regardless of the X and Y components.
		return 1d;
	}
	#endregion

	#region Public Static Normalization Methods
	/// <summary>
	/// Create a Normalized 2-Dimensional Direction (Unit) Vector from its components.</summary>
	/// <param name="x">
	/// X Axis Component.</param>
	/// <param name="y">
	/// Y Axis Component.</param>
	/// <returns>
	/// Normalized 2-Dimensional Directional (Unit) Vector.</returns>
	/// <exception cref="ArgumentException">
	/// Argument exception thrown if a component is not a number or is infinity, or if the vector is too close to zero.</exception>
	public static UnitVector2 Normalized(double x, double y)
	{
		// NaN or infinite components would make the length NaN or infinite, and dividing by it
		// would give NaN components instead of a direction.
		if (Double.IsNaN(x) || Double.IsInfinity(x) || Double.IsNaN(y) || Double.IsInfinity(y))
		{
			throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973033389), x, y));
		}

		// Check if values can be accurately represented in floating point operations; vectors must be non-zero.
		double length = Math.Sqrt((x * x) + (y * y));
		//Justification: This is the float equivalent epsilon value. (1.401298e-45f)
		if (length < Single.Epsilon)
		{
			throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973033453), x, y));
		}

		// Both components are divided by the same length, so the direction is kept and only the
		// magnitude becomes one.
		x = x / length;
		y = y / length;
		return new UnitVector2(x, y);
	}

	/// <summary>
	/// Try to create a Normalized 2-Dimensional Direction (Unit) Vector from its components.</summary>
	/// <param name="x">
	/// X Axis Component.</param>
	/// <param name="y">
	/// Y Axis Component.</param>
	/// <returns>
	/// null if a component is not a number or is infinity, or if the vector is too close to zero;
	/// otherwise the normalized direction.</returns>
	public static UnitVector2? TryNormalize(double x, double y)
	{
		// Same rules as Normalized, but failure gives null instead of an exception, for callers
		// that expect degenerate input.
		if (Double.IsNaN(x) || Double.IsInfinity(x) || Double.IsNaN(y) || Double.IsInfinity(y))
		{
			return null;
		}

		double length = Math.Sqrt((x * x) + (y * y));
		if (length < Single.Epsilon)
		{
			return null;
		}

		x = x / length;
		y = y / length;
		return new UnitVector2(x, y);
	}
	#endregion

	#region Operators
	#region Equality
	/// <summary>
	/// Equality Operator; Compare Equality of two Direction objects.</summary>
	/// <param name="d1">
	/// Direction One.</param>
	/// <param name="d2">
	/// Direction Two.</param>
	/// <returns>
	/// true if exactly equal, otherwise false.</returns>
	public static bool operator ==(UnitVector2 d1, UnitVector2 d2)
	{
		// Exact component comparison with no tolerance; use IsWithin for values produced by
		// arithmetic.
		return d1.Equals(d2);
	}

	/// <summary>
	/// Equality Operator; Compare a Vector object against a Direction object.</summary>
	/// <param name="v1">
	/// Vector.</param>
	/// <param name="d1">
	/// Direction.</param>
	/// <returns>
	/// Result of the vector's comparison with the direction.</returns>
	public static bool operator ==(Vector2D v1, UnitVector2 d1)
	{
		// Not symmetric with the overload taking the direction first: this one checks parallelism,
		// the other checks exact component equality, so swapping the operands can change the
		// result.
		return v1.IsParallelTo(d1);
	}

	/// <summary>
	/// Equality Operator; Compare Equality of a Direction object against a Vector object.</summary>
	/// <param name="d1">
	/// Direction.</param>
	/// <param name="v1">
	/// Vector.</param>
	/// <returns>
	/// true if exactly equal, otherwise false.</returns>
	public static bool operator ==(UnitVector2 d1, Vector2D v1)
	{
		// Exact component equality, unlike the Vector2D-first overload, which tests parallelism.
		return d1.Equals(v1);
	}

	/// <summary>
	/// Inequality Operator; Compare Inequality of two Direction objects.</summary>
	/// <param name="d1">
	/// Direction One.</param>
	/// <param name="d2">
	/// Direction Two.</param>
	/// <returns>
	/// true if not exactly equal, otherwise false.</returns>
	public static bool operator !=(UnitVector2 d1, UnitVector2 d2)
	{
		return !d1.Equals(d2);
	}

	/// <summary>
	/// Inequality Operator; Compare a Vector against a Direction.</summary>
	/// <param name="v1">
	/// Vector.</param>
	/// <param name="d1">
	/// Direction.</param>
	/// <returns>
	/// Negated result of the vector's comparison with the direction.</returns>
	public static bool operator !=(Vector2D v1, UnitVector2 d1)
	{
		// Negated parallelism test, consistent with the matching equality operator rather than
		// with exact comparison.
		return !v1.IsParallelTo(d1);
	}

	/// <summary>
	/// Inequality Operator; Compare Inequality of a Direction against a Vector.</summary>
	/// <param name="d1">
	/// Direction.</param>
	/// <param name="v1">
	/// Vector.</param>
	/// <returns>
	/// true if not exactly equal, otherwise false.</returns>
	public static bool operator !=(UnitVector2 d1, Vector2D v1)
	{
		return !d1.Equals(v1);
	}
	#endregion

	#region Add
	/// <summary>
	/// Add Operator; Add two direction vectors.</summary>
	/// <param name="d1">
	/// Direction One.</param>
	/// <param name="d2">
	/// Direction Two.</param>
	/// <returns>
	/// Vector sum.</returns>
	public static Vector2D operator +(UnitVector2 d1, UnitVector2 d2)
	{
		// The sum is a general vector, not a direction: adding a direction to its negation gives
		// (0, 0), which is not a unit vector.
		return new Vector2D(d1.GetScaleX() + d2.GetScaleX(), d1.GetScaleY() + d2.GetScaleY());
	}

	/// <summary>
	/// Add Operator; Add Direction vector to a Vector.</summary>
	/// <param name="v1">
	/// Vector.</param>
	/// <param name="d1">
	/// Direction.</param>
	/// <returns>
	/// Vector sum.</returns>
	public static Vector2D operator +(Vector2D v1, UnitVector2 d1)
	{
		return new Vector2D(v1.GetScaleX() + d1.GetScaleX(), v1.GetScaleY() + d1.GetScaleY());
	}

	/// <summary>
	/// Add Operator; Add a Vector to a Direction vector.</summary>
	/// <param name="d1">
	/// Direction.</param>
	/// <param name="v1">
	/// Vector.</param>
	/// <returns>
	/// Vector sum.</returns>
	public static Vector2D operator +(UnitVector2 d1, Vector2D v1)
	{
		return new Vector2D(d1.GetScaleX() + v1.GetScaleX(), d1.GetScaleY() + v1.GetScaleY());
	}
	#endregion

	#region Subtract
	/// <summary>
	/// Subtract operator; Subtract Direction Vector from another Direction Vector.</summary>
	/// <param name="d1">
	/// Direction One.</param>
	/// <param name="d2">
	/// Direction Two.</param>
	/// <returns>
	/// Vector difference.</returns>
	public static Vector2D operator -(UnitVector2 d1, UnitVector2 d2)
	{
		return new Vector2D(d1.GetScaleX() - d2.GetScaleX(), d1.GetScaleY() - d2.GetScaleY());
	}

	/// <summary>
	/// Subtract Operator; Subtract a Direction Vector from a Vector.</summary>
	/// <param name="v1">
	/// Vector.</param>
	/// <param name="d1">
	/// Direction.</param>
	/// <returns>
	/// Vector difference.</returns>
	public static Vector2D operator -(Vector2D v1, UnitVector2 d1)
	{
		return new Vector2D(v1.GetScaleX() - d1.GetScaleX(), v1.GetScaleY() - d1.GetScaleY());
	}

	/// <summary>
	/// Subtract Operator; Subtract a Vector from a Direction Vector.</summary>
	/// <param name="d1">
	/// Direction.</param>
	/// <param name="v1">
	/// Vector.</param>
	/// <returns>
	/// Vector difference.</returns>
	public static Vector2D operator -(UnitVector2 d1, Vector2D v1)
	{
		return new Vector2D(d1.GetScaleX() - v1.GetScaleX(), d1.GetScaleY() - v1.GetScaleY());
	}

	/// <summary>
	/// Negation Operator.</summary>
	/// <param name="d1">
	/// Direction to negate.</param>
	/// <returns>
	/// Opposite direction.</returns>
	public static UnitVector2 operator -(UnitVector2 d1)
	{
		// Negating both components keeps the length at one, so the result can stay a UnitVector2
		// without normalization.
		return new UnitVector2(-1d * d1.GetScaleX(), -1d * d1.GetScaleY());
	}
	#endregion

	#region Divide
	/// <summary>
	/// Division Operator.</summary>
	/// <param name="d1">
	/// Direction to divide.</param>
	/// <param name="scale">
	/// Scale factor.</param>
	/// <returns>
	/// Vector with each component divided by the scale factor.</returns>
	public static Vector2D operator /(UnitVector2 d1, double scale)
	{
		// Returns a Vector2D because the result no longer has unit length; a scale of zero yields
		// infinite or NaN components, not an exception.
		return new Vector2D(d1.GetScaleX() / scale, d1.GetScaleY() / scale);
	}
	#endregion
	#endregion

	#region Overrides of ValueType
	/// <summary>
	/// String representation of Direction.</summary>
	/// <returns>
	/// Formatted representation of Direction X, Y Vector.</returns>
	public override string ToString()
	{
		// Uses invariant culture so the output does not depend on the machine's regional settings.
		return this.ToString(null, CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// String representation of Direction.</summary>
	/// <returns>
	/// Formatted representation of Direction X, Y Vector.</returns>
	public string FormatWith(IFormatProvider provider)
	{
		return this.ToString(null, provider);
	}

	/// <summary>
	/// String representation of unit vector (Direction).</summary>
	/// <param name="format">
	/// String formatter.</param>
	/// <param name="provider">
	/// Format provider.</param>
	/// <returns>
	/// Formatted representation of Direction X, Y Vector.</returns>
	public string ToString(string format, IFormatProvider provider = null)
	{
		// With no provider, the format falls back to invariant culture, the same as the
		// parameterless ToString.
		var myFormatInfo = (provider != null) ? NumberFormatInfo.GetInstance(provider) : CultureInfo.InvariantCulture.NumberFormat;
		// The separator between X and Y is picked from the culture's decimal separator, so it
		// never matches that separator and the two numbers stay distinguishable.
		string format2 = (myFormatInfo.NumberDecimalSeparator == StringResolver.ResolveString(-1973331041)) ? StringResolver.ResolveString(-1973308909) : StringResolver.ResolveString(-1973331041);
		return string.Format(
			StringResolver.ResolveString(-1973032986),
			this.GetScaleX().ToString(format, myFormatInfo),
			format2,
			this.GetScaleY().ToString(format, myFormatInfo)
		);
	}
	#endregion

	#region Member Methods
	/// <summary>
	/// Compare tolerance of this direction to another direction.</summary>
	/// <param name="test">
	/// Direction to test equality of..</param>
	/// <param name="tolerance">
	/// Tolerance to make return result more relaxed.</param>
	/// <returns>
	/// true == equal, otherwise false == not equal.</returns>
	/// <exception cref="ArgumentException">Exception when tolerance is less than zero.</exception>
	[Pure]
	public bool IsWithin(UnitVector2 test, double tolerance)
	{
		// A negative tolerance would make every comparison false, so it is rejected up front.
		if (tolerance < 0)
			throw new ArgumentException(StringResolver.ResolveString(-1973029883));

		// Both differences must be strictly less than the tolerance, so a tolerance of zero always
		// returns false, even for identical directions.
		if ((Math.Abs(test.GetScaleX() - this.GetScaleX()) < tolerance)
			&& (Math.Abs(test.GetScaleY() - this.GetScaleY()) < tolerance)
		)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Compare tolerance of a vector to a direction.</summary>
	/// <param name="test">
	/// Vector to test equality of..</param>
	/// <param name="tolerance">
	/// Tolerance to make return result more relaxed.</param>
	/// <returns>
	/// true == equal, otherwise false == not equal.</returns>
	/// <exception cref="ArgumentException">
	/// Exception when tolerance is less than zero.</exception>
	[Pure]
	public bool IsWithin(Vector2D test, double tolerance)
	{
		if (tolerance < 0)
			throw new ArgumentException(StringResolver.ResolveString(-1973029883));

		// Component-wise against the raw vector, so a vector parallel to this direction but not of
		// unit length is not within tolerance.
		if ((Math.Abs(test.GetScaleX() - this.GetScaleX()) < tolerance)
			&& (Math.Abs(test.GetScaleY() - this.GetScaleY()) < tolerance)
		)
		{
			return true;
		}
		return false;
	}

	#region Implementation of IEquatable<Vector2D>
	/// <summary>
	/// Indicates whether the current instance is equal to a vector.</summary>
	/// <param name="other">
	/// A vector to compare with this instance.</param>
	/// <returns>
	/// true == equal, otherwise false == not equal.</returns>
	[Pure]
	public bool Equals(Vector2D other)
	{
		// Double.Equals treats NaN as equal to NaN, unlike the == operator on double.
		return (GetScaleX().Equals(other.GetScaleX())
			&& GetScaleY().Equals(other.GetScaleY())
		);
	}
	#endregion

	#region Implementation of IEquatable<UnitVector2>

	/// <summary>
	/// Indicates whether the current instance is equal to another instance of the same type.</summary>
	/// <param name="other">
	/// An instance of the same type to compare with this instance.</param>
	/// <returns>
	/// true == equal, otherwise false == not equal.</returns>
	[Pure]
	public bool Equals(UnitVector2 other)
	{
		return (GetScaleX().Equals(other.GetScaleX())
			&& GetScaleY().Equals(other.GetScaleY())
		);
	}
	#endregion

	#region Overrides of Object

	/// <summary>
	/// Indicates whether this instance and a specified object are equal.</summary>
	/// <param name="obj">
	/// Another object to compare to.</param>
	/// <returns>
	/// true == if obj is a direction or vector with the same components; otherwise, false.</returns>
	[Pure]
	public override bool Equals(object obj)
	{
		// Boxed directions and Vector2D values are both accepted, which matches the
		// IEquatable<Vector2D> implementation.
		if (obj is UnitVector2)
		{
			UnitVector2 obj2 = (UnitVector2)obj;
			if (Equals(obj2))
			{
				return true;
			}
		}

		if (obj is Vector2D)
		{
			Vector2D obj2 = (Vector2D)obj;
			return Equals(obj2);
		}

		return false;
	}

	/// <summary>
	/// Returns the hash code for this instance.</summary>
	[Pure]
	public override int GetHashCode()
	{
		// Built from the same two components that Equals compares exactly, so equal directions
		// hash alike.
		return HashCombiner.Combine<double, double>(GetScaleX(), GetScaleY());
	}
	#endregion
	#endregion
}
