/*
 * Fits an interpolating cubic spline through (x, y) nodes, evaluates it or its slope at query
 * points, and resamples a 2D polyline at equal arc-length steps. ComputeCoefficients solves a
 * tridiagonal system for the first derivative at every node, then stores two shape coefficients
 * per segment. Evaluate and EvaluateDerivative read those coefficients through a segment cursor
 * that only moves forward, so a fit must come first and query values must be ascending. Each end
 * is either natural or clamped to a given slope, and NaN selects natural.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed partial class CubicSpline2
{
    #region fields

    /// <summary>
    /// These keep references to the node arrays passed to ComputeCoefficients, not copies, so later
    /// writes to those arrays change every evaluation.
    /// </summary>
    private double[] _x;
    private double[] _y;
    /// <summary>
    /// One pair of shape coefficients per segment (length n − 1); a null _h means no fit has been
    /// made yet, which CheckSplineIsSet tests.
    /// </summary>
    private double[] _h;
    private double[] _u;
    /// <summary>
    /// Segment cursor shared by FindLast, Evaluate and EvaluateDerivative; each evaluation resets
    /// it to 0 and it then only advances.
    /// </summary>
    private int _lastLocation;

    #endregion

    #region constructors
    /// <summary>
    /// An unfitted spline: FitAndEvaluate fits it before evaluating.
    /// </summary>
    public CubicSpline2()
    {
    }

    /// <summary>
    /// Fits at once; the NaN defaults give natural ends on both sides.
    /// </summary>
    public CubicSpline2(double[] x, double[] y, double leftVal = double.NaN,
        double rightVal = double.NaN, bool verbose = false)
    {
        ComputeCoefficients(x, y, leftVal, rightVal, verbose);
    }
    #endregion

    #region private utilities
    private void CheckSplineIsSet()
    {
        if (_h == null)
        {
            throw new Exception(StringResolver.ResolveString(-1973157834));
        }
    }

    /// <summary>
    /// Advances the cursor to the segment whose start is at or below x; for nodes {0, 1, 2} and x =
    /// 1.5 it moves from 0 to 1 and returns 1.
    /// </summary>
    private int FindLast(double x)
    {
        // A value left of the current segment throws, so a query below the first node, or one
        // smaller than an earlier query in the same call, is rejected.
        if (x < _x[_lastLocation])
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973157404));
        }
        // The cap at Length − 2 keeps k + 1 a valid index, so values past the last node
        // extrapolate with the last segment's cubic.
        while (_lastLocation < _x.Length - 2 && x > _x[_lastLocation+1])
        {
            _lastLocation++;
        }
        return _lastLocation;
    }

    private double CubicInterpolant(double x, int k, bool verbose)
    {
        var h = _x[k + 1] - _x[k];
        var t = (x - _x[k]) / h;
        // At t = 0 this gives y[k] and at t = 1 y[k+1]; the t(1 − t) term bends the straight chord
        // to match the node slopes.
        var z = (1 - t) * _y[k] + t * _y[k + 1]
            + t * (1 - t)
            * (_h[k] * (1 - t) + _u[k] * t);
        
        if (verbose)
        {
            Console.WriteLine(StringResolver.ResolveString(-1973157481), x, k, t);
        }
        
        return z;
    }
    #endregion

    #region public methods
    public double[] FitAndEvaluate(double[] u, double[] v, double[] xvals, double leftVal,
        double rightVal, bool verbose)
    {
        // Replaces any earlier fit on this instance before evaluating.
        ComputeCoefficients(u, v, leftVal, rightVal, verbose);

        return Evaluate(xvals, verbose);
    }

    /// <summary>
    /// Requires at least two nodes with u strictly ascending and v the same length; a NaN end value
    /// gives a zero second derivative at that end, and a finite one fixes the first derivative
    /// there.
    /// </summary>
    public void ComputeCoefficients(double[] u, double[] v, double leftVal, double rightVal, bool verbose)
    {
        // NaN already marks a natural end, so infinity is the only end value rejected.
        if (double.IsInfinity(leftVal) || double.IsInfinity(rightVal))
            throw new Exception(StringResolver.ResolveString(-1973157452));
        
        _x = u;
        _y = v;
        var n = u.Length;

        var r = new double[n];
        var tri = new TridiagonalMatrix(n);
        double h;

        var d = 2.0d;
        var const1 = 1.0d;
        if (double.IsNaN(leftVal))
        {
            h = u[1] - u[0];
            tri.Upper[0] = const1 / h;
            tri.Diagonal[0] = d * tri.Upper[0];
            r[0] = 3*(v[1] - v[0]) / (h*h);
        }
        else
        {
            // An identity row, so the solved derivative at node 0 equals leftVal exactly.
            tri.Diagonal[0] = 1;
            r[0] = leftVal;
        }
        // One row per interior node; with only two nodes the loop does not run and the two end
        // rows form the whole system.
        for (var i = 1; i < n - 1; i++)
        {
            h = u[i] - u[i - 1];
            var hp = u[i + 1] - u[i];
            tri.Lower[i] = const1 / h;
            tri.Upper[i] = const1 / hp;
            // The 2 here, and the factor 3 in r, keep second-derivative continuity at interior
            // nodes, scaled by 1/h.
            tri.Diagonal[i] = d * (tri.Lower[i] + tri.Upper[i]);
            var v0 = v[i] - v[i - 1];
            var v1 = v[i + 1] - v[i];
            r[i] = 3 * (v0 / (h * h) + v1 / (hp * hp));
        }
        if (double.IsNaN(rightVal))
        {
            h = u[n - 1] - u[n - 2];
            var v0 = v[n - 1] - v[n - 2];
            tri.Lower[n - 1] = const1 / h;
            tri.Diagonal[n - 1] = d * tri.Lower[n - 1];
            r[n - 1] = 3 * (v0 / (h * h));
        }
        else
        {
            tri.Diagonal[n - 1] = 1;
            r[n - 1] = rightVal;
        }

        if (verbose)
            Console.WriteLine(StringResolver.ResolveString(-1973157534),
                tri.Format(StringResolver.ResolveString(-1973157627), StringResolver.ResolveString(-1973157609)));
        
        if (verbose)
            Console.WriteLine(StringResolver.ResolveString(-1973157604), ToDelimitedString(r, string.Empty));
        
        // Holds the spline's first derivative at each node.
        var derivativesAtNodes = tri.Solve(r);
        if (verbose)
            Console.WriteLine(StringResolver.ResolveString(-1973157599), ToDelimitedString(derivativesAtNodes, string.Empty));
        

        // calculate h and u coefficients
        _h = new double[n - 1];
        _u = new double[n - 1];
        for (var i = 1; i < n; i++)
        {
            var h0 = u[i] - u[i - 1];
            var v0 = v[i] - v[i - 1];
            // For y = 2x with slope 2 at every node and h0 = 1, both coefficients are 2·1 − 2 = 0,
            // so the segment reduces to a straight line.
            _h[i-1] = derivativesAtNodes[i - 1] * h0 - v0;
            _u[i-1] = -derivativesAtNodes[i] * h0 + v0;
        }
        if (verbose)
            Console.WriteLine(StringResolver.ResolveString(-1973157581), ToDelimitedString(_h, string.Empty));
        if (verbose)
            Console.WriteLine(StringResolver.ResolveString(-1973157180), ToDelimitedString(_u, string.Empty));

    }

    public double[] Evaluate(double[] xvals, bool verbose)
    {
        // check there is a spline already set
        CheckSplineIsSet();

        var nPts = xvals.Length;

        var yvals = new double[nPts];

        // Restarting at segment 0 lets each call begin from the first node, since FindLast never
        // moves back.
        _lastLocation = 0;

        for (var i = 0; i < nPts; i++)
        {
            var k = FindLast(xvals[i]);
            yvals[i] = CubicInterpolant(xvals[i], k, verbose);
        }

        return yvals;
    }

    public double[] EvaluateDerivative(double[] xvals, bool verbose)
    {
        CheckSplineIsSet();

        var nPts = xvals.Length;

        var yvals = new double[nPts];

        _lastLocation = 0;

        for (var i = 0; i < nPts; i++)
        {
            var k = FindLast(xvals[i]);
            var h = _x[k + 1] - _x[k];
            var k2 = _y[k + 1] - _y[k];
            var t = (xvals[i] - _x[k]) / h;
            // The derivative of the interpolant with respect to t, divided by h through the chain
            // rule: the chord slope plus the derivatives of the two factors of the bending term.
            yvals[i] = k2 / h
                + (1 - (2 * t)) * (_h[k] * (1 - t) + _u[k] * t) / h
                + t * (1 - t) * (_u[k] - _h[k]) / h;

            if (verbose)
                Console.WriteLine(StringResolver.ResolveString(-1973157175), i, xvals[i], k, t);
        }

        return yvals;
    }

    public static double[] FitAndEvaluateOnce(double[] x, double[] y, double[] x2,
        double leftVal, double rightVal, bool verbose)
    {
        // A fresh instance per call, so no fit or cursor is shared between calls.
        var splineObj = new CubicSpline2();

        var x2Local = x;
        var yLocal = y;
        var x2LocalLocal = x2;
        var y2Local = splineObj.FitAndEvaluate(x2Local, yLocal, x2LocalLocal, leftVal, rightVal, verbose);
        return y2Local;
    }

    /// <summary>
    /// Parameterises the polyline by cumulative chord length s, fits x(s) and y(s) as separate
    /// splines, and samples both at n equal steps of s.
    /// </summary>
    public static IReadOnlyCollection<Point2D> ResampleByArcLength(
        IReadOnlyList<Point2D> points, int n, double startXDelta, double startYDelta,
        double endXDelta, double endYDelta)
    {
        //calculate the arc distance at the data points, s
        int m = points.Count;
        double[] x = points.Select(p => p.X).ToArray();
        double[] y = points.Select(p => p.Y).ToArray();
        double[] s = new double[m];
        // Running length: for (0,0), (3,4), (3,8), s becomes {0, 5, 9}.
        s[0] = 0;

        double distance = 0;
        for (int i = 1; i < m; i++)
        {
            double xDiff = x[i] - x[i - 1];
            double yDiff = y[i] - y[i - 1];
            double segment = Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
            distance += segment;
            s[i] = distance;
        }

        //determine s equal intervals
        double delS = distance / (n - 1);
        var sInterp = new double[n];
        sInterp[0] = 0;
        // Built by repeated addition, so the last sample can overshoot the total length by
        // rounding; FindLast then keeps it in the last segment.
        for (var j = 1; j < n; j++) { sInterp[j] = sInterp[j - 1] + delS; }

        // NaN direction components stay NaN, which gives natural ends in both splines.
        NormalizeVector(ref startXDelta, ref startYDelta);
        NormalizeVector(ref endXDelta, ref endYDelta);
        var splineX = new CubicSpline2();
        // The end slopes passed to each spline are the unit direction components divided by delS;
        // with start direction (3, 4) and delS = 2.5, x gets 0.6 / 2.5 = 0.24.
        var xOut = splineX.FitAndEvaluate(s, x, sInterp, startXDelta / delS, endXDelta / delS, false);
        var splineY = new CubicSpline2();
        var yOut = splineY.FitAndEvaluate(s, y, sInterp, startYDelta / delS, endYDelta / delS, false);

        var xLength = xOut.Length;
        var interpPoints = new List<Point2D>();
        for (var i = 0; i < xLength; i++)
        {
            var pX = xOut[i];
            var pY = yOut[i];
            // If any resampled coordinate is NaN, the original points are returned instead of a
            // partial list.
            if (double.IsNaN(pX) || double.IsNaN(pY))
            {
                return points;
            }
            interpPoints.Add(new Point2D(pX, pY));
        }

        return interpPoints;
    }

    /// <summary>
    /// Scales (x, y) to unit length in place; if either component is NaN, both become NaN.
    /// </summary>
    private static void NormalizeVector(ref double x, ref double y)
    {
        if (double.IsNaN(x) || double.IsNaN(y))
        {
            x = double.NaN;
            y = double.NaN;
        }
        else
        {
            var theta = (double)Math.Sqrt(x * x + y * y);

            // float.Epsilon is the smallest positive float, so only a zero or vanishingly short
            // vector throws.
            if (theta > float.Epsilon)
            {
                x = x / theta;
                y = y / theta;
            }
            else
            {
                throw new ArgumentException(StringResolver.ResolveString(-1973157135));
            }
        }
    }
    #endregion

    #region debug
    /// <summary>
    /// Wraps format in resolved strings to build a composite format for each item; an empty array
    /// yields an empty string.
    /// </summary>
    public static string ToDelimitedString<T>(T[] arr, string format)
    {
        var sb = new StringBuilder();
        var fullFormat = StringResolver.ResolveString(-1973157205) + format + StringResolver.ResolveString(-1973388997);
        for (var i = 0; i < arr.Length; i++)
        {
            // Every element but the last also gets a resolved separator.
            if (i < arr.Length - 1)
            {
                sb.AppendFormat(fullFormat + StringResolver.ResolveString(-1973322092), arr[i]);
            }
            else
            {
                sb.AppendFormat(fullFormat, arr[i]);
            }
        }
        return sb.ToString();
    }

    #endregion
}
