using System;
using System.Collections.Generic;
using Xunit;

namespace DorveTo.Tests.Core
{
    /// <summary>The rules the point, vector, segment and box types carry for the drawing and terrain jobs.</summary>
    public class GeometryTypeTests
    {
        [Fact]
        public void PointDifferenceIsAVectorWithTheDistanceAsLength()
        {
            var a = new Point2D(1d, 2d);
            var b = new Point2D(4d, 6d);

            Vector2D d = b - a;

            Assert.Equal(5d, d.GetLength(), 12);
            Assert.Equal(5d, d.GetScaleZ(), 12);
            Assert.Equal(b, a + d);
            Assert.Equal(a, b - d);
            Assert.Equal(new Vector2D(-3d, -4d), -d);
        }

        [Fact]
        public void PointsWithEqualCoordinatesAreOneKey()
        {
            var ends = new Dictionary<Point2D, int> { [new Point2D(0.5, 1.5)] = 1 };
            var seen = new HashSet<Point2D> { new Point2D(0.5, 1.5), new Point2D(0.5, 1.5), new Point2D(1.5, 0.5) };

            Assert.True(ends.ContainsKey(new Point2D(0.5, 1.5)));
            Assert.Equal(2, seen.Count);
            Assert.True(Point2D.Invalid().Equals(Point2D.Invalid()));
            Assert.True(Point2D.Invalid().IsNaN);
        }

        [Fact]
        public void CloseToIsAStrictPerAxisTolerance()
        {
            var p = new Point2D(10d, 10d);

            Assert.True(p.IsCloseTo(new Point2D(10.05, 9.95), 0.1));
            Assert.False(p.IsCloseTo(new Point2D(10.2, 10d), 0.1));
            Assert.False(p.IsCloseTo(p, 0d));
            Assert.Throws<ArgumentException>(() => p.IsCloseTo(p, -1d));
        }

        [Fact]
        public void SegmentLengthAndBearingAreThreeDimensional()
        {
            var segment = new LineSegment(new Vector32(1d, 1d, 1d), new Vector32(3d, 4d, 7d));

            Assert.Equal(7d, segment.ComputeDistance(), 12);
            Direction3D bearing = segment.ComputeBearing();
            Assert.Equal(2d / 7d, bearing.X, 12);
            Assert.Equal(6d / 7d, bearing.Z, 12);
            Assert.Throws<ArgumentException>(() => new LineSegment(new Vector32(1d, 1d, 1d), new Vector32(1d, 1d, 1d)).ComputeBearing());
        }

        [Fact]
        public void SegmentsAreOrderedPairs()
        {
            var a = new Vector32(0d, 0d, 0d);
            var b = new Vector32(1d, 0d, 0d);
            var edges = new HashSet<LineSegment> { new LineSegment(a, b) };

            Assert.Contains(new LineSegment(a, b), edges);
            Assert.DoesNotContain(new LineSegment(b, a), edges);
        }

        [Fact]
        public void EnvelopeExtentsAndCenterComeFromItsCorners()
        {
            var box = new Envelope(-2d, 10d, 100d, 4d, 13d, 101d);

            Assert.Equal(6d, box.GetWidth());
            Assert.Equal(3d, box.GetHeight());
            Assert.Equal(1d, box.GetDepth());
            Assert.Equal(new Vector32(1d, 11.5, 100.5), box.GetCenter());
            Assert.Equal(new Envelope(-2d, 10d, 100d, 4d, 13d, 101d), box);
        }

        [Fact]
        public void VerticesCompareByCoordinatesAndNullSafely()
        {
            Point2D4 a = new Point2D4(1d, 2d);
            Point2D4 b = new Point2D4(1d, 2d, 7);
            Point2D4 none = null;

            Assert.True(a == b);
            Assert.False(a != b);
            Assert.False(a == none);
            Assert.True(none == null);
        }

        [Fact]
        public void RenderVectorsNormalizeAndCross()
        {
            Vector34 v = new Vector34(3f, 0f, 4f);

            Assert.Equal(5f, v.Length());
            Assert.Equal(1f, v.Normalized().Length(), 5);
            Assert.Equal(Vector34.UnitZ, Vector34.Cross(Vector34.UnitX, Vector34.UnitY));
            Assert.Equal((float)(Math.PI / 2), Vector34.AngleBetween(Vector34.UnitX, Vector34.UnitY), 5);
            Assert.Equal(new Point22(3f, 4f), v.ToXZ());
        }
    }
}
