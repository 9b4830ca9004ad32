using System;

/// <summary>
/// A quaternion with a real part and three imaginary parts.
/// </summary>
internal struct Quaternion : IEquatable<Quaternion>, IFormattable
{
    /// <summary>
    /// The constructor takes w first, but storage order does not affect any computation.
    /// </summary>
    private readonly double mw;

    /// <remarks>Basis vector i.</remarks>
    private readonly double mx;

    /// <remarks>Basis vector j.</remarks>
    private readonly double my;

    /// <remarks>Basis vector k.</remarks>
    private readonly double mz;

    /// <summary>
    /// Initializes a new instance of the <see cref="Quaternion"/> struct.
    /// </summary>
    /// <param name="w">Real part.</param>
    /// <param name="x">Imaginary i part.</param>
    /// <param name="y">Imaginary j part.</param>
    /// <param name="z">Imaginary k part.</param>
    public Quaternion(double w, double x, double y, double z)
    {
        this.mx = x;
        this.my = y;
        this.mz = z;
        this.mw = w;
    }

    /// <summary>Unit Quaternion.</summary>
    public static readonly Quaternion Default2 = new Quaternion(1, 0, 0, 0);

    /// <summary>Zero Quaternion.</summary>
    public static readonly Quaternion QuaternionZero = new Quaternion(0, 0, 0, 0);

    /// <summary>
    /// Gets the W (real, scalar) portion of the quaternion.
    /// </summary>
    /// <value>The W value.</value>
    public double ComponentW() => this.mw;

    /// <summary>
    /// Gets the X (imaginary i) portion of the quaternion.
    /// </summary>
    /// <value>The X value.</value>
    public double ComponentX() => this.mx;

    /// <summary>
    /// Gets the Y (imaginary j) portion of the quaternion.
    /// </summary>
    /// <value>The Y value.</value>
    public double ComponentY() => this.my;

    /// <summary>
    /// Gets the Z (imaginary k) portion of the quaternion.
    /// </summary>
    /// <value>The Z value.</value>
    public double ComponentZ() => this.mz;

    /// <summary>Returns the squared norm of the quaternion.</summary>
    /// <returns>The squared norm.</returns>
    public double NormSquared()
    {
        // For example, (1,2,2,4) gives 1 + 4 + 4 + 16 = 25, so Norm returns 5.
        return SumOfSquares(this.ComponentW(), this.ComponentX(), this.ComponentY(), this.ComponentZ());
    }

    /// <summary>Returns the norm of the quaternion.</summary>
    /// <returns>The norm.</returns>
    public double Norm() => Math.Sqrt(this.NormSquared());

    /// <summary>Returns the angle of the quaternion.</summary>
    /// <returns>The angle in radians.</returns>
    public double Angle() => Math.Acos(this.ComponentW() / this.Norm());

    /// <summary>
    /// Determines whether this instance is a unit quaternion.
    /// </summary>
    /// <returns>True if normalized.</returns>
    public bool IsUnit() => IsEqual(this.NormSquared(), 1);

    /// <summary>Returns the real part of the quaternion.</summary>
    /// <returns>The real quaternion.</returns>
    public Quaternion Real() => new Quaternion(this.mw, 0, 0, 0);

    /// <summary>Returns the imaginary part of the quaternion.</summary>
    /// <returns>The imaginary quaternion.</returns>
    public Quaternion Imaginary() => new Quaternion(0, this.mx, this.my, this.mz);

    /// <summary>Returns the normalized imaginary part of the quaternion.</summary>
    /// <returns>The unit imaginary quaternion.</returns>
    public Quaternion UnitImaginary() => NormalizeQuaternion(0, this.mx, this.my, this.mz);

    /// <summary>Normalize the quaternion to unit magnitude.</summary>
    /// <returns>The normalized quaternion.</returns>
    public Quaternion Normalized()
    {
        // Zero is returned as is, so the result is zero and not the NaNs NormalizeQuaternion would
        // give. The comparison is exact.
        if (this == QuaternionZero)
        {
            return this;
        }

        return NormalizeQuaternion(this.mw, this.mx, this.my, this.mz);
    }

    /// <summary>Returns the inverse of the quaternion.</summary>
    /// <returns>The quaternion inverse.</returns>
    public Quaternion Inverse()
    {
        // The inverse of zero is defined here as zero, not as infinities.
        if (this == QuaternionZero)
        {
            return this;
        }

        // The inverse is the conjugate divided by the squared norm. For example, (0,0,0,2) has
        // normSquared 4 and gives (0,0,0,-0.5).
        var normSquared = this.NormSquared();
        return new Quaternion(this.mw / normSquared, -this.mx / normSquared, -this.my / normSquared, -this.mz / normSquared);
    }

    /// <summary>Determines whether any component is NaN.</summary>
    /// <returns>True if any component is NaN.</returns>
    public bool IsNaN()
    {
        return double.IsNaN(this.ComponentW()) ||
               double.IsNaN(this.ComponentX()) ||
               double.IsNaN(this.ComponentY()) ||
               double.IsNaN(this.ComponentZ());
    }

    /// <summary>Determines whether any component is infinite.</summary>
    /// <returns>True if any component is infinite.</returns>
    public bool IsInfinity()
    {
        return double.IsInfinity(this.ComponentW()) ||
               double.IsInfinity(this.ComponentX()) ||
               double.IsInfinity(this.ComponentY()) ||
               double.IsInfinity(this.ComponentZ());
    }

    /// <summary>
    /// Gets the distance between two quaternions.
    /// </summary>
    /// <param name="a">The first quaternion.</param>
    /// <param name="b">The second quaternion.</param>
    /// <returns>The norm of the difference quaternion.</returns>
    public static double Distance(Quaternion a, Quaternion b) => (a - b).Norm();

    /// <summary>Evaluates the Chebyshev polynomial of the first kind.</summary>
    /// <param name="n">The degree.</param>
    /// <param name="x">The argument.</param>
    /// <returns>The polynomial value.</returns>
    public static double ChebyshevT(int n, double x)
    {
        // Uses the recurrence T(n) = 2x·T(n-1) - T(n-2), with two recursive calls per level, so
        // the work grows exponentially in n. Only n >= 0 reaches a base case. For example, T2(0.5)
        // = 2·0.5·0.5 - 1 = -0.5.
        if (n == 0)
        {
            return 1;
        }

        if (n == 1)
        {
            return x;
        }

        return (2 * ChebyshevT(n - 1, x) * x) - ChebyshevT(n - 2, x);
    }

    /// <summary>Evaluates the Chebyshev polynomial of the second kind.</summary>
    /// <param name="n">The degree.</param>
    /// <param name="x">The argument.</param>
    /// <returns>The polynomial value.</returns>
    public static double ChebyshevU(int n, double x)
    {
        // Same recurrence as ChebyshevT, but U1 = 2x. For example, U2(x) = 4x² - 1, so U2(0.5) =
        // 0. Only n >= 0 terminates.
        if (n == 0)
        {
            return 1;
        }

        if (n == 1)
        {
            return 2 * x;
        }

        return (2 * x * ChebyshevU(n - 1, x)) - ChebyshevU(n - 2, x);
    }

    /// <summary>Converts the quaternion to Euler angles.</summary>
    /// <returns>The roll, pitch and yaw angles.</returns>
    public Triad ToEulerAngles()
    {
        // The results are roll (about x), pitch (about y) and yaw (about z), in that order. Pitch
        // uses Asin, which returns NaN when rounding or a non-unit input pushes its argument
        // outside [-1, 1].
        return new Triad(
            global::Angle.FromRadians(Math.Atan2(
                2 * ((this.mw * this.mx) + (this.my * this.mz)),
                (this.mw * this.mw) + (this.mz * this.mz) - (this.mx * this.mx) - (this.my * this.my))),
            global::Angle.FromRadians(Math.Asin(2 * ((this.mw * this.my) - (this.mx * this.mz)))),
            global::Angle.FromRadians(Math.Atan2(
                2 * ((this.mw * this.mz) + (this.mx * this.my)),
                (this.mw * this.mw) + (this.mx * this.mx) - (this.my * this.my) - (this.mz * this.mz))));
    }

    /// <summary>Rotates a quaternion by this unit quaternion.</summary>
    /// <param name="a">The quaternion to rotate.</param>
    /// <returns>The rotated quaternion.</returns>
    public Quaternion Rotate(Quaternion a)
    {
        // The tolerance 0.0001 applies to the squared norm and is separate from SmallTolerance,
        // which IsUnit uses.
        if (!(Math.Abs(this.NormSquared() - 1) < 0.0001))
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973029170), StringResolver.ResolveString(-1973029122));
        }

        return a * this;
    }

    /// <summary>Expresses a unit quaternion relative to this unit quaternion.</summary>
    /// <param name="a">The other unit quaternion.</param>
    /// <returns>The relative quaternion.</returns>
    public Quaternion RelativeTo(Quaternion a)
    {
        // The check on this instance throws InvalidOperationException, while a bad argument throws
        // ArgumentException.
        if (!this.IsUnit())
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973029243));
        }

        if (!a.IsUnit())
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973029303), StringResolver.ResolveString(-1973029376));
        }

        // Conjugation form q * a * q*. For unit quaternions the conjugate equals the inverse,
        // which is why both operands must pass IsUnit.
        return this * a * this.Conjugate();
    }

    /// <summary>Returns the negation of the quaternion.</summary>
    /// <returns>The negated quaternion.</returns>
    public Quaternion Negate() => new Quaternion(-this.mw, -this.mx, -this.my, -this.mz);

    /// <summary>Returns the conjugate of the quaternion.</summary>
    /// <returns>The quaternion conjugate.</returns>
    public Quaternion Conjugate() => new Quaternion(this.mw, -this.mx, -this.my, -this.mz);

    /// <summary>Returns the natural logarithm of the quaternion.</summary>
    /// <returns>The quaternion logarithm.</returns>
    public Quaternion Log()
    {
        if (this == Default2)
        {
            return QuaternionZero;
        }

        // log q = ln|q| + (unit imaginary) · angle. The real part is set separately because the
        // product above only fills x, y and z.
        var imaginary = this.UnitImaginary() * this.Angle();
        return new Quaternion(Math.Log(this.Norm()), imaginary.ComponentX(), imaginary.ComponentY(), imaginary.ComponentZ());
    }

    /// <summary>
    /// Returns quaternion logarithm in base a of the quaternion.
    /// </summary>
    /// <param name="a">The base.</param>
    /// <returns>The quaternion logarithm in base a.</returns>
    public Quaternion Log(double a) => this.Log() / Math.Log(a);

    /// <summary>Returns the base 10 logarithm of the quaternion.</summary>
    /// <returns>The quaternion logarithm in base 10.</returns>
    public Quaternion Log10() => this.Log() / Math.Log(10);

    /// <summary>Raises e to the quaternion.</summary>
    /// <returns>The resultant quaternion.</returns>
    public Quaternion Exp()
    {
        // This equals e^w. The result is scaled by e^w times (cos θ + n̂ sin θ), where θ is the
        // norm of the imaginary part.
        var f = Math.Pow(Math.E, this.ComponentW());
        var imaginary = this.Imaginary();
        var theta = imaginary.Norm();
        var cosine = Math.Cos(theta);
        // A purely real input has θ = 0. The guard keeps its unit vector at zero rather than 0/0,
        // so the result reduces to e^w.
        var unit = imaginary == QuaternionZero ? QuaternionZero : imaginary / theta;
        var sine = Math.Sin(theta);
        // cosine + quaternion uses the real-plus-quaternion operator, which adds only to w.
        return f * (cosine + (unit * sine));
    }

    /// <summary>Raises the quaternion to a real exponent.</summary>
    /// <param name="exponent">The exponent.</param>
    /// <returns>The resultant quaternion.</returns>
    public Quaternion Pow(double exponent)
    {
        // Zero and the identity return directly without going through Log.
        if (this == QuaternionZero)
        {
            return QuaternionZero;
        }

        if (this == Default2)
        {
            return Default2;
        }

        // This computes e^(exponent · ln q).
        return (exponent * this.Log()).Exp();
    }

    /// <summary>Raises the quaternion to an integer exponent.</summary>
    /// <param name="exponent">The exponent.</param>
    /// <returns>The resultant quaternion.</returns>
    public Quaternion Pow(int exponent)
    {
        // Works on a copy of the components, and each step multiplies on the left. The recursion
        // depth equals the magnitude of the exponent, and a negative exponent recurses on the inverse.
        var q = new Quaternion(this.ComponentW(), this.ComponentX(), this.ComponentY(), this.ComponentZ());
        if (exponent == 0)
        {
            return Default2;
        }

        if (exponent == 1)
        {
            return this;
        }

        // Zero and the identity are fixed points of any positive power, so they return without
        // recursing.
        if (this == QuaternionZero || this == Default2)
        {
            return this;
        }

        if (exponent < 0)
        {
            var inverse = this.Inverse();
            return inverse * inverse.Pow(-(exponent + 1));
        }

        return q * q.Pow(exponent - 1);
    }

    /// <summary>Raises the quaternion to a quaternion exponent.</summary>
    /// <param name="exponent">The exponent.</param>
    /// <returns>The resultant quaternion.</returns>
    public Quaternion Pow(Quaternion exponent)
    {
        if (this == QuaternionZero)
        {
            return QuaternionZero;
        }

        if (this == Default2)
        {
            return Default2;
        }

        // The exponent multiplies the logarithm from the left. With a quaternion exponent this
        // order changes the result, since the product is not commutative.
        return (exponent * this.Log()).Exp();
    }

    /// <summary>Returns the square root of the quaternion.</summary>
    /// <returns>The resultant quaternion.</returns>
    public Quaternion Sqrt()
    {
        var halfAngle = this.Angle() * 0.5;
        return Math.Sqrt(this.Norm()) * (Math.Cos(halfAngle) + (this.UnitImaginary() * Math.Sin(halfAngle)));
    }

    /// <summmary>Returns a string that represents the current quaternion.</summmary>
    /// <param name="format">Any valid floating point format, e.g. F6.</param>
    /// <param name="formatProvider">The culture-specific format provider.</param>
    /// <returns>The string-formatted quaternion.</returns>
    public string ToString(string format, IFormatProvider formatProvider)
    {
        // The separator string is inserted only before non-negative imaginary parts, because a
        // negative value already prints its own minus sign.
        return string.Format(
            formatProvider,
            StringResolver.ResolveString(-1973029353),
            this.ComponentW().ToString(format, formatProvider),
            this.ComponentX() < 0 ? string.Empty : StringResolver.ResolveString(-1973360423),
            this.ComponentX().ToString(format, formatProvider),
            this.ComponentY() < 0 ? string.Empty : StringResolver.ResolveString(-1973360423),
            this.ComponentY().ToString(format, formatProvider),
            this.ComponentZ() < 0 ? string.Empty : StringResolver.ResolveString(-1973360423),
            this.ComponentZ().ToString(format, formatProvider));
    }

    /// <summmary>Returns a string that represents the current quaternion.</summmary>
    /// <returns>The string-formatted quaternion.</returns>
    public override string ToString()
    {
        // Same layout as the formatted overload, using the current culture and the default number
        // format.
        return string.Format(
            StringResolver.ResolveString(-1973029353),
            this.ComponentW(),
            this.ComponentX() < 0 ? string.Empty : StringResolver.ResolveString(-1973360423),
            this.ComponentX(),
            this.ComponentY() < 0 ? string.Empty : StringResolver.ResolveString(-1973360423),
            this.ComponentY(),
            this.ComponentZ() < 0 ? string.Empty : StringResolver.ResolveString(-1973360423),
            this.ComponentZ());
    }

    /// <summary>
    /// Determines whether the specified quaternion or its negation equals this instance within the epsilon.
    /// </summary>
    /// <param name="other">The other.</param>
    /// <param name="eps">The eps.</param>
    /// <returns>True if same within an epsilon.</returns>
    public bool IsApproximatelyEqual(Quaternion other, double eps)
    {
        // Any NaN quaternion compares equal to any other NaN quaternion, whichever components are
        // NaN. The same holds for infinities.
        if ((other.IsNaN() && this.IsNaN()) || (other.IsInfinity() && this.IsInfinity()))
        {
            return true;
        }

        // compare components
        if (Math.Abs(other.mw - this.mw) < eps &&
            Math.Abs(other.mx - this.mx) < eps &&
            Math.Abs(other.my - this.my) < eps &&
            Math.Abs(other.mz - this.mz) < eps)
        {
            return true;
        }

        // q and -q represent the same rotation, so a negated match within eps also counts as
        // approximately equal.
        return (Math.Abs(other.mw + this.mw) < eps && Math.Abs(other.mx + this.mx) < eps) &&
               Math.Abs(other.my + this.my) < eps &&
               Math.Abs(other.mz + this.mz) < eps;
    }

    /// <summary>
    /// Determines whether the specified quaternion equals this instance within the epsilon.
    /// </summary>
    /// <param name="other">The other.</param>
    /// <param name="eps">The eps.</param>
    /// <returns>True if same within an epsilon.</returns>
    public bool IsNearlyEqualTo(Quaternion other, double eps)
    {
        // Unlike IsApproximatelyEqual, the negation is not accepted here. Every component must
        // differ by less than eps.
        if ((other.IsNaN() && this.IsNaN()) || (other.IsInfinity() && this.IsInfinity()))
        {
            return true;
        }

        return Math.Abs(other.mw - this.mw) < eps &&
               Math.Abs(other.mx - this.mx) < eps &&
               Math.Abs(other.my - this.my) < eps &&
               Math.Abs(other.mz - this.mz) < eps;
    }

    /// <summary>
    /// Determines whether the specified <see cref="Quaternion"/> is equal
    /// to this instance.
    /// </summary>
    /// <param name="other">
    /// The other <see cref="Quaternion"/> to compare.
    /// </param>
    /// <returns>
    /// True if other <see cref="Quaternion"/> is equal; otherwise false.
    /// </returns>
    public bool Equals(Quaternion other)
    {
        // Equality of all components is exact, apart from the NaN and infinity rule. Operator ==
        // and the zero and identity checks throughout this type depend on it.
        if ((other.IsNaN() && this.IsNaN()) || (other.IsInfinity() && this.IsInfinity()))
        {
            return true;
        }

        // double.Equals treats NaN as equal to NaN, unlike the == operator on doubles.
        if (other.mw.Equals(this.mw))
        {
            if (other.mx.Equals(this.mx))
            {
                if (other.my.Equals(this.my))
                {
                    return other.mz.Equals(this.mz);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Determines whether the specified <see cref="Quaternion"/> is equal
    /// to this instance.
    /// </summary>
    /// <param name="other">
    /// The other <see cref="Quaternion"/> to compare.
    /// </param>
    /// <returns>
    /// True if other <see cref="Quaternion"/> is equal; otherwise false.
    /// </returns>
    public override bool Equals(object other)
    {
        if (other is Quaternion)
        {
            var q = (Quaternion)other;
            return this.Equals(q);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    /// <returns>
    /// A hash code for the current <see cref="Quaternion"/>.
    /// </returns>
    public override int GetHashCode()
    {
        return HashCombiner.Combine(this.mw, this.mx, this.my, this.mz);
    }

    /// <summary>
    /// Returns the negation of a quaternion.
    /// </summary>
    /// <param name="a">The quaternion.</param>
    /// <returns>The negated quaternion.</returns>
    public static Quaternion operator -(Quaternion a) => a.Negate();

    /// <summary>
    /// Returns the sum of two quaternations.
    /// </summary>
    /// <param name="a">The first quaternion.</param>
    /// <param name="b">The second quaternion.</param>
    /// <returns>The combined quaternion.</returns>
    public static Quaternion operator +(Quaternion a, Quaternion b) =>
        new Quaternion(a.mw + b.mw, a.mx + b.mx, a.my + b.my, a.mz + b.mz);

    /// <summary>
    /// Returns the sum of a quaternion and a real.
    /// </summary>
    /// <param name="a">The quaternion.</param>
    /// <param name="b">The real.</param>
    /// <returns>The combined quaternion.</returns>
    public static Quaternion operator +(Quaternion a, double b) => new Quaternion(a.ComponentW() + b, a.ComponentX(), a.ComponentY(), a.ComponentZ());

    /// <summary>
    /// Returns the sum of a real and a quaternion.
    /// </summary>
    /// <param name="a">The real.</param>
    /// <param name="b">The quaternion.</param>
    /// <returns>The combined quaternion.</returns>
    public static Quaternion operator +(double a, Quaternion b) => b + a;

    /// <summary>
    /// Returns the difference of two quaternations.
    /// </summary>
    /// <param name="a">The subtractee quaternion.</param>
    /// <param name="b">The subtractor quaternion.</param>
    /// <returns>The difference quaternion.</returns>
    public static Quaternion operator -(Quaternion a, Quaternion b) =>
        new Quaternion(a.mw - b.mw, a.mx - b.mx, a.my - b.my, a.mz - b.mz);

    /// <summary>
    /// Returns the difference of a real and a quaternion.
    /// </summary>
    /// <param name="a">The subtractee real.</param>
    /// <param name="b">The subtractor quaternion.</param>
    /// <returns>The difference quaternion.</returns>
    public static Quaternion operator -(double a, Quaternion b) => new Quaternion(a - b.ComponentW(), -b.mx, -b.my, -b.mz);

    /// <summary>
    /// Returns the difference of a quaternion and a real.
    /// </summary>
    /// <param name="a">The subtractee quaternion.</param>
    /// <param name="b">The subtractor real.</param>
    /// <returns>The difference quaternion.</returns>
    public static Quaternion operator -(Quaternion a, double b) => new Quaternion(a.ComponentW() - b, a.mx, a.my, a.mz);

    /// <summary>
    /// Returns the product of two quaternions.
    /// </summary>
    /// <param name="a">The first quaternion.</param>
    /// <param name="b">The second quaternion.</param>
    /// <returns>The product quaternion.</returns>
    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
        // Hamilton product, which is not commutative, so operand order matters. For example, i * j
        // with a = (0,1,0,0) and b = (0,0,1,0) gives z = 1, which is k. Swapping the operands
        // gives -k.
        var x = (a.mx * b.mw) + (a.my * b.mz) - (a.mz * b.my) + (a.mw * b.mx);
        var y = (-a.mx * b.mz) + (a.my * b.mw) + (a.mz * b.mx) + (a.mw * b.my);
        var z = (a.mx * b.my) - (a.my * b.mx) + (a.mz * b.mw) + (a.mw * b.mz);
        var w = (-a.mx * b.mx) - (a.my * b.my) - (a.mz * b.mz) + (a.mw * b.mw);
        return new Quaternion(w, x, y, z);
    }

    /// <summary>
    /// Returns the product of a quaternions and a real.
    /// </summary>
    /// <param name="a">The quaternion.</param>
    /// <param name="b">The real.</param>
    /// <returns>The product quaternion.</returns>
    public static Quaternion operator *(Quaternion a, double b) =>
        new Quaternion(a.ComponentW() * b, a.ComponentX() * b, a.ComponentY() * b, a.ComponentZ() * b);

    /// <summary>
    /// Returns the product of a real and a quaternions.
    /// </summary>
    /// <param name="a">The real.</param>
    /// <param name="b">The quaternion.</param>
    /// <returns>The product quaternion.</returns>
    public static Quaternion operator *(double a, Quaternion b) =>
        new Quaternion(b.ComponentW() * a, b.ComponentX() * a, b.ComponentY() * a, b.ComponentZ() * a);

    /// <summary>>
    /// Returns the division of a quaternions by a quaternions.
    /// </summary>
    /// <param name="a">The dividee quaternion.</param>
    /// <param name="b">The divisor quaternion.</param>
    /// <returns>The quotient quaternions.</returns>
    public static Quaternion operator /(Quaternion a, Quaternion b)
    {
        // A zero divisor never throws. 0 / 0 gives all NaN, and any other dividend gives +Infinity
        // in every component whatever its signs.
        if (b == QuaternionZero)
        {
            if (a == QuaternionZero)
            {
                return new Quaternion(double.NaN, double.NaN, double.NaN, double.NaN);
            }

            return new Quaternion(
                double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
        }

        // Computes conj(b) * a / |b|², which is b⁻¹ * a, so b is applied on the left. For example,
        // (2,0,0,0) / (0,0,0,1) gives q = 1 and dz = -2, so the result is -2k.
        var q = b.NormSquared();
        var dw = ((b.mw * a.mw) + (b.mx * a.mx) + (b.my * a.my) + (b.mz * a.mz)) / q;
        var dx = ((b.mw * a.mx) - (b.mx * a.mw) - (b.my * a.mz) + (b.mz * a.my)) / q;
        var dy = ((b.mw * a.my) + (b.mx * a.mz) - (b.my * a.mw) - (b.mz * a.mx)) / q;
        var dz = ((b.mw * a.mz) - (b.mx * a.my) + (b.my * a.mx) - (b.mz * a.mw)) / q;
        return new Quaternion(dw, dx, dy, dz);
    }

    /// <summary>
    /// Returns the division of a quaternion by a real.
    /// </summary>
    /// <param name="a">The quaternion dividee.</param>
    /// <param name="b">The divisor real.</param>
    /// <returns>The quaternion quotient.</returns>
    public static Quaternion operator /(Quaternion a, double b) =>
        new Quaternion(a.ComponentW() / b, a.ComponentX() / b, a.ComponentY() / b, a.ComponentZ() / b);

    /// <summary>
    /// Raises a quaternion to a quaternion power.
    /// </summary>
    /// <param name="a">The quaternion.</param>
    /// <param name="b">The exponent.</param>
    /// <returns>The resultant quaternion.</returns>
    public static Quaternion operator ^(Quaternion a, Quaternion b) => a.Pow(b);

    /// <summary>
    /// Raises a quaternion to a real power.
    /// </summary>
    /// <param name="a">The quaternion.</param>
    /// <param name="b">The exponent.</param>
    /// <returns>The resultant quaternion.</returns>
    public static Quaternion operator ^(Quaternion a, double b) => a.Pow(b);

    /// <summary>
    /// Gets if this quaternion is equal to another.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>True if equal.</returns>
    public static bool operator ==(Quaternion left, Quaternion right) => left.Equals(right);

    /// <summary>
    /// Gets if this quaternion is identical to a real within epsilon.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>True if same within an epsilon.</returns>
    public static bool operator ==(Quaternion left, double right)
    {
        // Comparing with a real is tolerance based, unlike quaternion ==. The real part must match
        // and x, y and z must each be within SmallTolerance of 0.
        if (IsEqual(left.ComponentW(), right))
        {
            return IsEqual(left.ComponentX(), 0) && IsEqual(left.ComponentY(), 0) && IsEqual(left.ComponentZ(), 0);
        }

        return false;
    }

    /// <summary>
    /// Gets if this quaternion is identical to a real within epsilon.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>True if same within an epsilon.</returns>
    public static bool operator ==(double left, Quaternion right)
    {
        // Mirror of the operator above with the operands swapped, so both orders give the same
        // answer.
        if (IsEqual(right.ComponentW(), left))
        {
            return IsEqual(right.ComponentX(), 0) && IsEqual(right.ComponentY(), 0) && IsEqual(right.ComponentZ(), 0);
        }

        return false;
    }

    /// <summary>
    /// Gets if this quaternion is different from another.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>True if different.</returns>
    public static bool operator !=(Quaternion left, Quaternion right) => !left.Equals(right);

    /// <summary>
    /// Gets if this quaternion is different from a real within epsilon.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>True if different within an epsilon.</returns>
    public static bool operator !=(Quaternion left, double right) => !(left == right);

    /// <summary>
    /// Gets if this quaternion is different from a real within epsilon.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>True if different within an epsilon.</returns>
    public static bool operator !=(double left, Quaternion right) => !(right == left);

    /// <summary>
    /// Sum of the four squares, which is the squared norm when called with w, x, y, z.
    /// </summary>
    private static double SumOfSquares(double a, double b, double c, double d)
    {
        return (b * b) + (c * c) + (d * d) + (a * a);
    }

    /// <summary>
    /// There is no zero check here. When all four inputs are zero, m is 0 and every component
    /// becomes 0/0 = NaN. Callers that need to avoid that must guard first.
    /// </summary>
    private static Quaternion NormalizeQuaternion(
        double w,
        double x,
        double y,
        double z)
    {
        var m = Math.Sqrt(SumOfSquares(w, x, y, z));
        return new Quaternion(w / m, x / m, y / m, z / m);
    }

    /// <summary>
    /// This is an absolute tolerance, not a relative one, so it is the same for large and small
    /// magnitudes.
    /// </summary>
    private static bool IsEqual(double left, double right)
    {
        return Math.Abs(left - right) <= Precision.SmallTolerance;
    }
}
