using System;

/// <summary>
/// Compute statistics about a collection of surface triangles
/// </summary>
internal sealed class TriangleStatistics
{
    private AreaStats _areaData;

    private AngleStats _triangleData;

    private RatioStats _edgeData;

    private ITriangleSource _surface;

    /// <summary>
    /// Constructor
    /// </summary>
    public TriangleStatistics()
    {
        _areaData = new AreaStats();

        _triangleData = new AngleStats();

        _edgeData = new RatioStats();
    }

    /// <summary>
    /// Get the minimum area of a triangle in the current surface
    /// </summary>
    /// <returns>inches^2</returns>
    public double GetAreaMin()
    {
        return _areaData.Min;
    }

    /// <summary>
    /// Get the maximum area of a triangle in the current surface
    /// </summary>
    /// <returns>inches^2</returns>
    public double GetAreaMax()
    {
        return _areaData.Max;
    }

    /// <summary>
    /// Get the ratio of the largest to the smallest triangle area in the current surface
    /// </summary>
    public double GetAreaRatio()
    {
        // Divides by the smallest area. A degenerate triangle with zero area makes this infinity,
        // and an empty surface gives MinValue/MaxValue, a negative number near -1.
        return _areaData.Max / _areaData.Min;
    }

    /// <summary>
    /// Get the minimum normalized interior angle of a triangle in the current surface
    /// </summary>
    /// <returns>Normalized angle. 1 = 60 deg = equilaterial</returns>
    public double GetAngleMin()
    {
        return _triangleData.minAngle;
    }

    /// <summary>
    /// Get the maximum of the smallest normalized interior angles of the triangles in the current surface
    /// </summary>
    /// <returns>Normalized angle. 1 = 60 deg = equilaterial</returns>
    public double GetAngleMax()
    {
        return _triangleData.maxAngle;
    }

    /// <summary>
    /// Get the mean of the smallest normalized interior angles of the triangles in the current surface
    /// </summary>
    /// <returns>Normalized angle. 1 = 60 deg = equilaterial</returns>
    public double GetAngleMean()
    {
        return _triangleData.meanAngle;
    }

    /// <summary>
    /// Get the mean of the smallest normalized interior angles weighted by triangle area in the current surface
    /// </summary>
    /// <returns>Normalized angle. 1 = 60 deg = equilaterial</returns>
    public double GetAngleWeightedMean()
    {
        return _triangleData.weightedMeanAngle;
    }

    /// <summary>
    /// Get the minimum shape ratio of a triangle in the current surface
    /// </summary>
    /// <returns>Ratio. 1 = equilateral</returns>
    public double GetRatioMin()
    {
        return _edgeData.Min;
    }

    /// <summary>
    /// Get the maximum shape ratio of a triangle in the current surface
    /// </summary>
    /// <returns>Ratio. 1 = equilateral</returns>
    public double GetRatioMax()
    {
        return _edgeData.Max;
    }

    /// <summary>
    /// Get the mean shape ratio of a triangle in the current surface
    /// </summary>
    /// <returns>Ratio. 1 = equilateral</returns>
    public double GetRatioMean()
    {
        return _edgeData.Mean;
    }

    /// <summary>
    /// Get the mean shape ratio of a triangle weighted by the triangle's area
    /// </summary>
    /// <returns>Ratio. 1 = equilateral</returns>
    public double GetRatioWeightedMean()
    {
        return _edgeData.WeightedMean;
    }

    /// <summary>
    /// Process the statistics for a surface
    /// </summary>
    public void Load(ITriangleSource a)
    {
        _surface = a;

        _areaData.Reset();

        _triangleData.Reset();

        _edgeData.Reset();

        Compute();
    }

    /// <summary>
    /// Compute the data
    /// </summary>
    private void Compute()
    {
        // Side lengths follow the point order: g runs m→c, h runs c→n, and i runs n→m. For points
        // (0,0), (3,0) and (0,4) this gives g=3, h=5, i=4 and an area of 6.
        Point2D4 c = default(Point2D4);

        int b = 0;

        foreach (DataInfo triangle in _surface.Triangles)
        {
            int d = b + 1;

            Point2D4 m = triangle.Points[0];

            c = triangle.Points[1];

            Point2D4 n = triangle.Points[2];

            double e = c.X - m.X;

            double f = c.Y - m.Y;

            var g = Math.Sqrt(e * e + f * f);

            var o = n.X - c.X;

            f = n.Y - c.Y;

            var h = Math.Sqrt(o * o + f * f);

            var p = m.X - n.X;

            f = m.Y - n.Y;

            var i = Math.Sqrt(p * p + f * f);

            var j = _areaData.AddTriangleArea(m, c, n);

            _triangleData.AddTriangle(g, h, i, j);

            _edgeData.AddRatio(g, h, i, j);

            b = d;
        }

        // Areas must all be added before Finish, because the weighted means divide by the total
        // area. With no triangles the min and max fields keep their reset sentinels.
        _triangleData.Finish(b, _areaData.Total);

        _edgeData.Finish(b, _areaData.Total);
    }

    /// <summary>
    /// Get the largest forward plus the largest backward vertex index difference within a triangle, plus one
    /// </summary>
    public int ComputeIndexSpan()
    {
        if (_surface == null)
        {
            return 0;
        }

        int a = 0;

        int b = 0;

        foreach (DataInfo c in _surface.Triangles)
        {
            for (int p = 0; p < 3; p++)
            {
                int m = c.GetPoint(p).Index;

                for (int n = 0; n < 3; n++)
                {
                    int o = c.GetPoint(n).Index;

                    b = Math.Max(b, o - m);

                    a = Math.Max(a, m - o);
                }
            }
        }

        return a + 1 + b;
    }

    /// <summary>
    /// Keeps track of the shape ratio of triangles
    /// </summary>
    internal sealed class RatioStats
    {
        /// <summary>
        /// Smallest triangle shape ratio
        /// </summary>
        public double Min;

        /// <summary>
        /// Largest triangle shape ratio
        /// </summary>
        public double Max;

        /// <summary>
        /// Average triangle shape ratio
        /// </summary>
        public double Mean;

        /// <summary>
        /// Average triangle shape ratio weighted by the area of the triangle
        /// </summary>
        public double WeightedMean;

        /// <summary>
        /// Reset the data
        /// </summary>
        public void Reset()
        {
            // Sentinels let the first AddRatio replace Min and Max. Double.MinValue is the most
            // negative double, not the smallest positive one.
            Min = Double.MaxValue;

            Max = Double.MinValue;

            Mean = 0;

            WeightedMean = 0;
        }

        /// <summary>
        /// Add triangle data to the total
        /// </summary>
        public double AddRatio(double a, double b, double c, double d)
        {
            // This equals 8(s−a)(s−b)(s−c)/(abc) with s the semi-perimeter. It is 1 for an
            // equilateral triangle and 0 for a flat one. Sides 3, 4 and 5 give 6·2·4/60 = 0.8. A
            // zero side divides by zero and produces NaN.
            var m = (b + c - a) * (c + a - b) * (a + b - c) / (a * b * c);

            Min = Math.Min(Min, m);

            Max = Math.Max(Max, m);

            Mean += m;

            // The weighted sum is divided by the total area in Finish.
            WeightedMean += m * d;

            return m;
        }

        /// <summary>
        /// Adjust computed data after processing all triangles
        /// </summary>
        public void Finish(int a, double b)
        {
            // An empty surface yields means of 0 rather than NaN from dividing by zero.
            if (a > 0)
            {
                Mean /= a;
            }
            else
            {
                Mean = 0;
            }

            if (b > 0)
            {
                WeightedMean /= b;
            }
            else
            {
                WeightedMean = 0;
            }
        }
    }

    /// <summary>
    /// Keeps track of the area of a triangles
    /// </summary>
    internal sealed class AreaStats
    {
        /// <summary>
        /// Total of the area of all of the surface's triangles
        /// </summary>
        public double Total;

        /// <summary>
        /// Number of triangles with an area of zero
        /// </summary>
        public int ZeroCount;

        /// <summary>
        /// Smallest triangle area
        /// </summary>
        public double Min = double.MaxValue;

        /// <summary>
        /// Largest triangle area
        /// </summary>
        public double Max = double.MinValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public AreaStats()
        {
        }

        /// <summary>
        /// Reset the data
        /// </summary>
        public void Reset()
        {
            Min = Double.MaxValue;

            Max = Double.MinValue;

            Total = 0;

            ZeroCount = 0;
        }

        /// <summary>
        /// Add area for new triangle
        /// </summary>
        public double AddTriangleArea(Point2D4 a, Point2D4 b, Point2D4 c)
        {
            // Shoelace formula; Abs makes the area independent of vertex winding. For (0,0), (3,0)
            // and (0,4) it gives 0.5·|−12| = 6.
            double d = 0.5 * Math.Abs(a.X * (b.Y - c.Y) + b.X * (c.Y - a.Y) + c.X * (a.Y - b.Y));

            Min = Math.Min(Min, d);

            Max = Math.Max(Max, d);

            Total += d;

            // Exact comparison, so only exactly collinear or coincident points count as zero area.
            if (d == 0)
            {
                ZeroCount++;
            }

            return d;
        }
    }

    /// <summary>
    /// Keeps track of the smallest interior angle of triangles
    /// </summary>
    internal sealed class AngleStats
    {
        /// <summary>
        /// Smallest interior angle measure
        /// </summary>
        public double minAngle;

        /// <summary>
        /// Largest of the smallest interior angle measures of all triangles
        /// </summary>
        public double maxAngle;

        /// <summary>
        /// Average of the smallest interior angle measure of all triangles
        /// </summary>
        public double meanAngle;

        /// <summary>
        /// Average of the smallest interior angle measure of all triangles weighed by their area
        /// </summary>
        public double weightedMeanAngle;

        /// <summary>
        /// Reset the data
        /// </summary>
        public void Reset()
        {
            minAngle = Double.MaxValue;

            maxAngle = Double.MinValue;

            meanAngle = 0;

            weightedMeanAngle = 0;
        }

        /// <summary>
        /// Compute the cosine inverse and deal with precision errors
        /// </summary>
        private double SafeAcos(double a)
        {
            // Clamps the argument because rounding can push the cosine slightly outside [−1, 1],
            // where Math.Acos returns NaN. Values at or beyond −1 map to π and values at or beyond
            // 1 map to 0. A NaN argument passes both tests and returns NaN.
            double m = a;

            if (m <= -1)
            {
                return Math.PI;
            }

            if (1.0 <= a)
            {
                return 0;
            }

            return Math.Acos(a);
        }

        /// <summary>
        /// Compute the minimum nomalized angle for a triangle
        /// </summary>
        /// <param name="a">Side length</param>
        /// <param name="b">Side length</param>
        /// <param name="c">Side length</param>
        /// <param name="d">Triangle area used as weight</param>
        /// <returns>Normalized angle. 1 = 60 deg</returns>
        public double AddTriangle(double a, double b, double c, double d)
        {
            // Angle e sits between sides c and a, f between a and b, and g between b and c, each
            // found by the law of cosines.
            double m = Double.MaxValue;

            //Side lengths squared
            double o, p, q;

            o = a * a;
            p = b * b;
            q = c * c;

            double e, f, g;

            //Special case of all zero sides
            if (a == 0 && b == 0 && c == 0)
            {
                // Three coincident points get 120° each. After normalising this gives 2, not 1.
                e = f = g = 2.0 * Math.PI / 3.0;
            }
            else
            {
                //Compute the three interior angles
                if (c == 0 || a == 0)
                {
                    // An angle touching a zero-length side is taken as π so it never becomes the
                    // minimum, unless every angle does.
                    e = Math.PI;
                }
                else
                {
                    e = SafeAcos((q + o - p) / (2 * c * a));
                }

                if (a == 0 || b == 0)
                {
                    f = Math.PI;
                }
                else
                {
                    f = SafeAcos((o + p - q) / (2 * a * b));
                }

                if (b == 0 || c == 0)
                {
                    g = Math.PI;
                }
                else
                {
                    g = SafeAcos((p + q - o) / (2 * b * c));
                }
            }

            //Compute the minimum angle
            m = Math.Min(m, e);
            // Normalising by 3/π maps 60° to 1. For sides 3, 4 and 5 the smallest angle is about
            // 36.87°, which gives about 0.614.
            m = Math.Min(m, f);
            m = Math.Min(m, g);

            //Normalize
            m = m * 3 / Math.PI;

            meanAngle += m;

            weightedMeanAngle += d * m;

            minAngle = Math.Min(m, minAngle);

            maxAngle = Math.Max(m, maxAngle);

            return m;
        }

        /// <summary>
        /// Adjust computed data after processing all triangles
        /// </summary>
        public void Finish(int a, double b)
        {
            // Same empty-input rule as RatioStats: a zero count or zero total area gives 0 instead
            // of a division.
            if (a > 0)
            {
                meanAngle /= a;
            }
            else
            {
                meanAngle = 0;
            }

            if (0 < b)
            {
                weightedMeanAngle /= b;
            }
            else
            {
                weightedMeanAngle = 0;
            }
        }
    }
}
