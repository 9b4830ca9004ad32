/*
 * Static extension helpers for axis-aligned 2D rectangles (Rectangle2) and 3D boxes (Envelope),
 * each built from per-axis minimum and maximum values. They cover union, inflation, containment
 * with a 1e-10 tolerance, overlap and intersection, clamping, and hit tests against rays,
 * segments, polylines, planes, triangles, circles and spheres. The ray and segment tests share the
 * slab method, which intersects per-axis parameter intervals. The public union methods feed
 * UnionCore, which folds the private pairwise Union over the inputs. Overlaps is built on
 * Intersection, and IntersectsTriangle chains Overlaps, IntersectsPlane and cross-axis
 * projections. BoundsOf, Intersection, UnionCore and RayHits return null for empty input or no hit
 * instead of a degenerate box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows;
using netDxf;

internal static class GeometryExtensions
{
    #region 静的メソッド群

    #region MergeFun系

    #region 境界ボックス系

    /// <summary>
    /// Rectangle2のリストを結合して単一のRectangle2を作る
    /// </summary>
    public static Rectangle2 UnionAll(Rectangle2[] rectangles)
    {
        // Delegates to UnionCore, so an empty array gives null and a one-element array returns
        // that same element rather than a new rectangle.
        return UnionCore(rectangles);
    }


    /// <summary>
    /// Rectangle2のリストを結合して単一のRectangle2を作る
    /// </summary>
    public static Rectangle2 UnionWith(this Rectangle2 bounds, Rectangle2[] others)
    {
        // bounds goes first so it seeds the fold in UnionCore. others must not be null, because
        // List.AddRange throws on a null collection.
        var list = new List<Rectangle2> { bounds };
        list.AddRange(others);

        return UnionCore(list);
    }


    /// <summary>
    /// Envelopeのリストを結合して単一のEnvelopeを作る
    /// </summary>
    public static Envelope UnionAll(Envelope[] envelopes)
    {
        // Same fold as the Rectangle2 overload: null for an empty array, the element itself for a
        // single one.
        return UnionCore(envelopes);
    }


    /// <summary>
    /// Envelopeのリストを結合して単一のEnvelopeを作る
    /// </summary>
    public static Envelope UnionWith(this Envelope bounds, Envelope[] others)
    {
        // bounds seeds the fold ahead of others, as in the Rectangle2 overload.
        var list = new List<Envelope> { bounds };
        list.AddRange(others);

        return UnionCore(list);
    }


    #endregion


    #region 大きさ変更系

    /// <summary>
    /// 各辺を指定した距離だけ広げる
    /// </summary>
    public static Rectangle2 Inflate(this Rectangle2 bounds, double margin)
    {
        // Each side moves outward by margin, so width and height each grow by 2*margin; for
        // example X 0..10 with margin 1 becomes -1..11. A negative margin shrinks the rectangle,
        // and one larger than half a side leaves min above max, which Intersection then treats as
        // empty.
        return new Rectangle2(bounds.GetMinX() - margin, bounds.GetMinY() - margin, bounds.GetMaxX() + margin, bounds.GetMaxY() + margin);
    }

    /// <summary>
    /// 各面を指定した距離だけ広げる
    /// </summary>
    public static Envelope Inflate(this Envelope bounds, double margin)
    {
        // Same as the Rectangle2 overload with a Z term: every axis grows by 2*margin.
        return new Envelope(bounds.GetMinX() - margin, bounds.GetMinY() - margin, bounds.GetMinZ() - margin, bounds.GetMaxX() + margin, bounds.GetMaxY() + margin, bounds.GetMaxZ() + margin);
    }
    #endregion


    #region その他

    /// <summary>
    /// Envelopeと半直線の判定
    /// </summary>
    public static bool IntersectsRay(this Envelope bounds, Measurement2 ray)
    {
        // An origin inside the box, within ContainsPoint's 1e-10 tolerance, counts as a hit before
        // any slab work is done.
        if (bounds.ContainsPoint(ray.Origin))
        {
            return true; // インサイド判定
        }

        // スラブ法による交差判定
        double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
        // X軸方向のスラブ
        if (ray.Bounds.X != 0)
        {
            // t1 and t2 are the ray parameters at the two X planes. A negative direction component
            // swaps their order, which is why Min and Max are taken instead of assuming t1 < t2.
            double t1 = (bounds.GetMinX() - ray.Origin.X) / ray.Bounds.X;
            double t2 = (bounds.GetMaxX() - ray.Origin.X) / ray.Bounds.X;
            // tmin keeps the latest entry and tmax the earliest exit across axes. Example: box X
            // 0..2, origin X -1 and direction X 1 give t1 1 and t2 3, so tmin is 1 and tmax is 3.
            // The final check needs tmax >= tmin and tmax >= 0, so a box lying wholly behind the
            // origin is rejected.
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
        }
        else if (ray.Origin.X < bounds.GetMinX() || ray.Origin.X > bounds.GetMaxX())
        {
            // A zero X component never crosses the X planes, so the ray can only hit if its origin
            // already lies between them.
            return false; // 平行でボックスの外
        }

        // Y軸方向のスラブ
        if (ray.Bounds.Y != 0)
        {
            double t1 = (bounds.GetMinY() - ray.Origin.Y) / ray.Bounds.Y;
            double t2 = (bounds.GetMaxY() - ray.Origin.Y) / ray.Bounds.Y;
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
        }
        else if (ray.Origin.Y < bounds.GetMinY() || ray.Origin.Y > bounds.GetMaxY())
        {
            return false; // 平行でボックスの外
        }

        // Z軸方向のスラブ
        if (ray.Bounds.Z != 0)
        {
            double t1 = (bounds.GetMinZ() - ray.Origin.Z) / ray.Bounds.Z;
            double t2 = (bounds.GetMaxZ() - ray.Origin.Z) / ray.Bounds.Z;
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
        }
        else if (ray.Origin.Z < bounds.GetMinZ() || ray.Origin.Z > bounds.GetMaxZ())
        {
            return false; // 平行でボックスの外
        }
        // 交点が有効なら true
        return tmax >= tmin && tmax >= 0;
    }


    /// <summary>
    /// Envelopeと平面の判定
    /// </summary>
    public static bool IntersectsPlane(this Envelope bounds, Facet plane)
    {
        // BOXの中心を計算
        Vector32 c = bounds.GetCenter();

        // BOXの半径（中心から各辺への距離）
        Vector33 d = new Vector33
        (
            bounds.GetSizeX() * 0.5,
            bounds.GetSizeY() * 0.5,
            bounds.GetSizeZ() * 0.5
        );

        // 平面の法線方向へ投影したBOXの半径
        Direction3D e = plane.Normal;
        // f is the box's half-extent projected onto the plane normal: the largest distance any
        // corner can be from the centre along that normal. Example: sizes 2, 4 and 6 give d (1, 2,
        // 3); with normal (0, 0, 1), f is 3, so the plane meets the box when the centre is within
        // 3 of it, touching included.
        double f =
            d.X * Math.Abs(e.X) +
            d.Y * Math.Abs(e.Y) +
            d.Z * Math.Abs(e.Z);

        // Compared with the non-negative f, so the distance is taken unsigned.
        double g = Math.Abs(FacetFactory.DistanceTo(plane, c));

        // 平面とBOXの中心との距離 <= 投影したBOXの半径
        return g <= f;
    }


    /// <summary>
    /// Envelopeと三角形の判定
    /// </summary>
    public static bool IntersectsTriangle(this Envelope bounds, Triangle triangle)
    {
        // Cheap rejection first: the Envelope that TriangleGeometry.ToVertexRing gives for the
        // triangle must overlap bounds. Overlaps is inclusive, so touching faces pass this step.
        Envelope triangleBounds = TriangleGeometry.ToVertexRing(triangle);

        if (!bounds.Overlaps(triangleBounds))
        {
            return false;
        }


        // The plane through the three vertices must cross the box; if it misses the box, no part
        // of the triangle can touch it.
        Facet plane = FacetFactory.FromPoints(triangle.GetVertex0(), triangle.GetVertex1(), triangle.GetVertex2());

        if (!bounds.IntersectsPlane(plane))
        {
            return false;
        }


        // These are the box's own axes. Each is crossed with each triangle edge below to form the
        // nine candidate separating axes.
        Direction3D e0 = Direction3D.UnitX();
        Direction3D e1 = Direction3D.UnitY();
        Direction3D e2 = Direction3D.UnitZ();

        // The sign of each edge direction does not matter. Flipping it negates every projection in
        // IsSeparatedOnAxis, and the lower/upper test against -r..r is symmetric.
        Direction3D ei0 = VectorExtensions2.ToUnitVector(GeometryHelper.Difference(triangle.GetVertex0(), triangle.GetVertex1())); // edge_is0;
        Direction3D ei1 = VectorExtensions2.ToUnitVector(GeometryHelper.Difference(triangle.GetVertex1(), triangle.GetVertex2())); // edge_is1;
        Direction3D ei2 = VectorExtensions2.ToUnitVector(GeometryHelper.Difference(triangle.GetVertex2(), triangle.GetVertex0())); // edge_is2;

        // The vertices and the box centre are converted so Dot can project them. The local
        // function captures these locals, so they must be assigned before its first call.
        var p0 = GeometryHelper.ToVector(triangle.GetVertex0());
        var p1 = GeometryHelper.ToVector(triangle.GetVertex1());
        var p2 = GeometryHelper.ToVector(triangle.GetVertex2());

        var center = GeometryHelper.ToVector(bounds.GetCenter());

        // Half-sizes of the box along X, Y and Z. IsSeparatedOnAxis uses them to get the box's
        // projected radius.
        var radius = new Vector33(bounds.GetSizeX() * 0.5, bounds.GetSizeY() * 0.5, bounds.GetSizeZ() * 0.5);

        // A single separating axis proves there is no contact, so the method returns at the first
        // one found; the order only changes how soon that happens.
        if (IsSeparatedOnAxis(e0, ei0))
        {
            return false;
        }
        if (IsSeparatedOnAxis(e0, ei1))
        {
            return false;
        }
        if (IsSeparatedOnAxis(e0, ei2))
        {
            return false;
        }

        if (IsSeparatedOnAxis(e1, ei0))
        {
            return false;
        }
        if (IsSeparatedOnAxis(e1, ei1))
        {
            return false;
        }
        if (IsSeparatedOnAxis(e1, ei2))
        {
            return false;
        }

        if (IsSeparatedOnAxis(e2, ei0))
        {
            return false;
        }
        if (IsSeparatedOnAxis(e2, ei1))
        {
            return false;
        }
        if (IsSeparatedOnAxis(e2, ei2))
        {
            return false;
        }

        // No tested axis separated the shapes, so after the bounding-box and plane tests the
        // triangle is reported as touching the box.
        return true;

        // 軸と辺の外積を分離軸として投影し、分離しているか判定
        bool IsSeparatedOnAxis(Direction3D axis, Direction3D edge)
        {
            // Any exception while normalising the cross product or projecting is swallowed, and
            // the axis is treated as not separating, so that axis cannot reject the triangle.
            try
            {
                var normal = VectorExtensions2.ToUnitVector(VectorExtensions2.Cross(axis, edge));

                // r is the box's half-width along normal, the same projection used for f in
                // IntersectsPlane.
                var r = radius.X * Math.Abs(normal.X) +
                        radius.Y * Math.Abs(normal.Y) +
                        radius.Z * Math.Abs(normal.Z);

                var centerProj = VectorExtensions2.Dot(normal, center);

                var proj0 = VectorExtensions2.Dot(normal, p0);

                var proj1 = VectorExtensions2.Dot(normal, p1);

                var proj2 = VectorExtensions2.Dot(normal, p2);

                var min = Math.Min(Math.Min(proj0, proj1), proj2);

                var max = Math.Max(Math.Max(proj0, proj1), proj2);

                // The triangle's projected interval is shifted so the box centre sits at 0,
                // leaving the box spanning -r..r. Example: r 2, centre projection 5 and vertex
                // projections 8, 9 and 10 give lower 3, which is greater than 2, so the axis
                // separates.
                var lower = min - centerProj;
                var upper = max - centerProj;

                if (lower > r || upper < -r)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
    }


    /// <summary>
    /// Envelopeと線分の判定
    /// </summary>
    public static bool IntersectsSegment(this Envelope bounds, LineSegment segment)
    {
        // Either endpoint inside the box is a hit. This also covers a segment lying wholly inside,
        // which the slab test below would not need to handle.
        if (bounds.ContainsPoint(segment.start) || bounds.ContainsPoint(segment.end))
        {
            return true; // インサイド判定
        }


        // スラブ法による交差判定
        double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;

        // Each t below is a multiple of this direction measured from segment.start. The final test
        // compares the entry t with ComputeDistance.
        var dir = segment.ComputeBearing();

        // X軸方向のスラブ
        if (dir.X != 0)
        {
            // As in IntersectsRay, the Min/Max pairing handles a negative direction component.
            double t1 = (bounds.GetMinX() - segment.start.X) / dir.X;
            double t2 = (bounds.GetMaxX() - segment.start.X) / dir.X;
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
        }
        else if (segment.start.X < bounds.GetMinX() || segment.start.X > bounds.GetMaxX())
        {
            // The segment is parallel to the X planes and outside them, so no part of it can be in
            // the box.
            return false; // 平行でボックスの外
        }

        // Y軸方向のスラブ
        if (dir.Y != 0)
        {
            double t1 = (bounds.GetMinY() - segment.start.Y) / dir.Y;
            double t2 = (bounds.GetMaxY() - segment.start.Y) / dir.Y;
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
        }
        else if (segment.start.Y < bounds.GetMinY() || segment.start.Y > bounds.GetMaxY())
        {
            return false; // 平行でボックスの外
        }

        // Z軸方向のスラブ
        if (dir.Z != 0)
        {
            double t1 = (bounds.GetMinZ() - segment.start.Z) / dir.Z;
            double t2 = (bounds.GetMaxZ() - segment.start.Z) / dir.Z;
            // After all axes, a hit needs a non-empty interval whose entry tmin lies between 0 and
            // ComputeDistance. Endpoints inside were already accepted, so only an entry from
            // outside remains to be tested.
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
        }
        else if (segment.start.Z < bounds.GetMinZ() || segment.start.Z > bounds.GetMaxZ())
        {
            return false; // 平行でボックスの外
        }
        // 交点が有効で、かつ線分内なら true
        return tmax >= tmin && tmin >= 0 && tmin <= segment.ComputeDistance();
    }


    /// <summary>
    /// Envelopeと折れ線の判定
    /// </summary>
    public static bool IntersectsAnySegment(this Envelope bounds, ItemList segments)
    {
        // Returns true at the first edge from GeometryExtensions4.GetEdges that touches the box.
        // If there are no edges, the loop never runs and the result is false.
        foreach (var segment in GeometryExtensions4.GetEdges(segments))
        {
            if (bounds.IntersectsSegment(segment))
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Rectangle2と線分の判定
    /// </summary>
    public static bool IntersectsRay2D(this Rectangle2 bounds, PointPair2 segment)
    {
        // Same slab test as IntersectsSegment, reduced to X and Y; an endpoint inside the
        // rectangle is a hit at once.
        if (bounds.ContainsPoint(segment.Start) || bounds.ContainsPoint(segment.End))
        {
            return true; // インサイド判定
        }


        // スラブ法による交差判定
        double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;

        // GetScaleX and GetScaleY of the bearing serve as the direction components, and the entry
        // t is compared with segment.Length() at the end.
        var dir = segment.Bearing();

        // X軸方向のスラブ
        if (dir.GetScaleX() != 0)
        {
            double t1 = (bounds.GetMinX() - segment.Start.X) / dir.GetScaleX();
            double t2 = (bounds.GetMaxX() - segment.Start.X) / dir.GetScaleX();
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
        }
        else if (segment.Start.X < bounds.GetMinX() || segment.Start.X > bounds.GetMaxX())
        {
            // The segment is parallel to the X lines and outside them, so it cannot reach the
            // rectangle.
            return false; // 平行でボックスの外
        }

        // Y軸方向のスラブ
        if (dir.GetScaleY() != 0)
        {
            double t1 = (bounds.GetMinY() - segment.Start.Y) / dir.GetScaleY();
            double t2 = (bounds.GetMaxY() - segment.Start.Y) / dir.GetScaleY();
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
        }
        else if (segment.Start.Y < bounds.GetMinY() || segment.Start.Y > bounds.GetMaxY())
        {
            return false; // 平行でボックスの外
        }
        // 交点が有効で、かつ線分内なら true
        return tmax >= tmin && tmin >= 0 && tmin <= segment.Length();
    }




    /// <summary>
    /// Rectangle2を指定した大きさのグリッドに分割し、各セルの中心点を返す
    /// </summary>
    public static IEnumerable<Point2D> GridPoints(this Rectangle2 bounds, double spacing)
    {
        // 半分のオフセット
        double offset = spacing / 2;

        // Y軸上のグリッドをループ
        for (double y = bounds.GetMinY() + offset; y < bounds.GetMaxY(); y += spacing)
        {
            // X軸上のグリッドをループ
            for (double x = bounds.GetMinX() + offset; x < bounds.GetMaxX(); x += spacing)
            {
                // セルの中央のポイントを返す
                yield return new Point2D(x, y);
            }
        }
    }


    /// <summary>
    /// 点がRectangle2に含まれているかどうか
    /// </summary>
    public static bool ContainsPoint(this Rectangle2 bounds, Point2D point)
    {
        // 座標
        double tx = point.X;
        // Boundaries are inclusive with a 1e-10 slack, so a point up to 1e-10 outside any side
        // still counts as inside. For example, MaxX 5 accepts X 5.00000000001.
        double ty = point.Y;

        // 境界ボックス内にあるか確認して返す
        return
            tx - bounds.GetMinX() >= -1e-10 &&
            tx - bounds.GetMaxX() <= 1e-10 &&
            ty - bounds.GetMinY() >= -1e-10 &&
            ty - bounds.GetMaxY() <= 1e-10;
    }


    /// <summary>
    /// 点がEnvelopeに含まれているかどうか
    /// </summary>
    public static bool ContainsPoint(this Envelope bounds, Vector32 point)
    {
        // 3D座標
        double tx = point.X;
        // Same inclusive 1e-10 tolerance as the 2D overload. It lets IntersectsRay,
        // IntersectsSegment and RayHits treat a start lying on a face as inside.
        double ty = point.Y;
        double tz = point.Z;

        // 境界ボックス内にあるか確認して返す
        return
            tx - bounds.GetMinX() >= -1e-10 &&
            tx - bounds.GetMaxX() <= 1e-10 &&
            ty - bounds.GetMinY() >= -1e-10 &&
            ty - bounds.GetMaxY() <= 1e-10 &&
            tz - bounds.GetMinZ() >= -1e-10 &&
            tz - bounds.GetMaxZ() <= 1e-10;
    }


    /// <summary>
    /// Point2DからRectangle2を作成
    /// </summary>
    public static Rectangle2 BoundsAround(Point2D center, double radius)
    {
        // radius is half the side length: centre (1, 1) with radius 2 gives -1..3 on both axes. A
        // negative radius produces min above max.
        return new Rectangle2(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);
    }


    /// <summary>
    /// Vector32からEnvelopeを作成
    /// </summary>
    public static Envelope BoundsAround(Vector32 center, double radius)
    {
        // Same as the 2D overload, applied to all three axes.
        return new Envelope(center.X - radius, center.Y - radius, center.Z - radius, center.X + radius, center.Y + radius, center.Z + radius);
    }
    #endregion


    #region 形状算出系

    /// <summary>
    /// Point2DのリストからRectangle2を作る
    /// </summary>
    public static Rectangle2 BoundsOf(IReadOnlyList<Point2D> points)
    {
        // Null or empty input returns null rather than a degenerate rectangle, so callers must
        // check the result. A single point gives a zero-size rectangle at that point.
        if (points == null || !points.Any())
        {
            return null;
        }

        //リストの1番目を最小値、最大値に設定
        double minX = points[0].X;
        double maxX = points[0].X;
        double minY = points[0].Y;
        double maxY = points[0].Y;

        for (var i = 1; i < points.Count; i++)
        {
            var current = points[i];

            // else if is enough here: minX never exceeds maxX, so a value below minX cannot also
            // be above maxX.
            if (current.X < minX)
            {
                minX = current.X;
            }

            else if (current.X > maxX)
            {
                maxX = current.X;
            }

            if (current.Y < minY)
            {
                minY = current.Y;
            }

            else if (current.Y > maxY)
            {
                maxY = current.Y;
            }
        }

        return new Rectangle2(minX, minY, maxX, maxY);
    }


    /// <summary>
    /// Vector32のリストからEnvelopeを作る
    /// </summary>
    public static Envelope BoundsOf(IReadOnlyList<Vector32> points)
    {
        // Same rules as the 2D overload: null for null or empty input, zero size for one point.
        if (points == null || !points.Any())
        {
            return null;
        }

        double minX = points[0].X;
        double maxX = points[0].X;
        double minY = points[0].Y;
        double maxY = points[0].Y;
        double minZ = points[0].Z;
        double maxZ = points[0].Z;

        for (var i = 1; i < points.Count; i++)
        {
            var current = points[i];

            if (current.X < minX)
            {
                minX = current.X;
            }

            else if (current.X > maxX)
            {
                maxX = current.X;
            }

            if (current.Y < minY)
            {
                minY = current.Y;
            }

            else if (current.Y > maxY)
            {
                maxY = current.Y;
            }

            if (current.Z < minZ)
            {
                minZ = current.Z;
            }

            else if (current.Z > maxZ)
            {
                maxZ = current.Z;
            }
        }

        return new Envelope(minX, minY, minZ, maxX, maxY, maxZ);
    }
    #endregion


    #region 判定群

    /// <summary>
    /// Rectangle2と円の判定
    /// </summary>
    public static bool OverlapsCircle(this Rectangle2 bounds, FrameSample circle)
    {
        // distSq accumulates the squared distance from the centre to the nearest point of the
        // rectangle. An axis on which the centre lies inside the range adds nothing.
        double distSq = 0.0;

        // 中心座標を取得
        var center = circle.GetFrame();

        // X軸方向のチェック
        if (center.X < bounds.GetMinX())
        {
            distSq += Math.Pow(center.X - bounds.GetMinX(), 2);
        } else if (center.X > bounds.GetMaxX())
        {
            distSq += Math.Pow(center.X - bounds.GetMaxX(), 2);
        }

        // Y軸方向のチェック
        if (center.Y < bounds.GetMinY())
        {
            distSq += Math.Pow(center.Y - bounds.GetMinY(), 2);
        } else if (center.Y > bounds.GetMaxY())
        {
            distSq += Math.Pow(center.Y - bounds.GetMaxY(), 2);
        }

        // バウンディングボックス外までの最短距離が半径 <= 判定
        double radSq = Math.Pow(circle.GetElevation(), 2);

        // Squares are compared to avoid a square root. The value from GetFrame is the centre, and
        // GetElevation is squared as the radius. Example: rectangle 0..2 by 0..2 with centre (3,
        // 3) gives distSq 2, so radius 1.5 (square 2.25) overlaps and 1.4 (square 1.96) does not.
        return distSq <= radSq;
    }


    /// <summary>
    /// Envelopeと球の判定
    /// </summary>
    public static bool OverlapsSphere(this Envelope bounds, Sphere sphere)
    {
        // Same nearest-point test as OverlapsCircle with a Z term added. A centre inside the box
        // leaves distSq at 0, which passes for any radius.
        double distSq = 0.0;

        var center = sphere.GetCenter();

        // X軸方向のチェック
        if (center.X < bounds.GetMinX())
        {
            distSq += Math.Pow(center.X - bounds.GetMinX(), 2);
        } 
        else if (center.X > bounds.GetMaxX())
        {
            distSq += Math.Pow(center.X - bounds.GetMaxX(), 2);
        }

        // Y軸方向のチェック
        if (center.Y < bounds.GetMinY())
        {
            distSq += Math.Pow(center.Y - bounds.GetMinY(), 2);
        } 
        else if (center.Y > bounds.GetMaxY())
        {
            distSq += Math.Pow(center.Y - bounds.GetMaxY(), 2);
        }

        // Z軸方向のチェック
        if (center.Z < bounds.GetMinZ())
        {
            distSq += Math.Pow(center.Z - bounds.GetMinZ(), 2);
        }
        else if (center.Z > bounds.GetMaxZ())
        {
            distSq += Math.Pow(center.Z - bounds.GetMaxZ(), 2);
        }

        // バウンディングボックス外までの最短距離が半径 <= 判定
        double radSq = Math.Pow(sphere.GetRadius(), 2);

        return distSq <= radSq;
    }

    /// <summary>
    /// Rectangle2が他のRectangle2と重なっているかどうか
    /// </summary>
    public static bool Overlaps(this Rectangle2 bounds, Rectangle2 other)
    {
        // Reuses Intersection, so rectangles that only share an edge or a corner count as
        // overlapping.
        return bounds.Intersection(other) != null;
    }


    /// <summary>
    /// Envelopeが他のEnvelopeと重なっているかどうか
    /// </summary>
    public static bool Overlaps(this Envelope bounds, Envelope other)
    {
        // As in the 2D overload, boxes that only touch on a face, edge or corner count as
        // overlapping.
        return bounds.Intersection(other) != null;
    }


    /// <summary>
    /// Rectangle2と他のRectangle2が重なっている範囲を返す
    /// </summary>
    public static Rectangle2 Intersection(this Rectangle2 bounds, Rectangle2 other)
    {
        // X軸の重なり
        double overlapX = Math.Max(bounds.GetMinX(), other.GetMinX());
        // The overlap on an axis runs from the larger minimum to the smaller maximum. Example: X
        // 0..3 and 2..5 give 2..3, while 0..1 and 1..2 give 1..1, a zero-width rectangle that is
        // still returned rather than null.
        double overlapXEnd = Math.Min(bounds.GetMaxX(), other.GetMaxX());

        // Y軸の重なり
        double overlapY = Math.Max(bounds.GetMinY(), other.GetMinY());
        double overlapYEnd = Math.Min(bounds.GetMaxY(), other.GetMaxY());

        // 重なっているかどうか
        if (overlapX <= overlapXEnd && overlapY <= overlapYEnd)
        {
            // 重なっているならその長方形を返す
            return new Rectangle2(overlapX, overlapY, overlapXEnd, overlapYEnd);
        }

        // 重なっていないならnull
        return null;
    }


    /// <summary>
    /// Envelopeと他のEnvelopeが重なっている範囲を返す
    /// </summary>
    public static Envelope Intersection(this Envelope bounds, Envelope other)
    {
        // X軸の重なり
        double overlapX = Math.Max(bounds.GetMinX(), other.GetMinX());
        // All three axes must overlap; a gap on any one of them returns null.
        double overlapXEnd = Math.Min(bounds.GetMaxX(), other.GetMaxX());

        // Y軸の重なり
        double overlapY = Math.Max(bounds.GetMinY(), other.GetMinY());
        double overlapYEnd = Math.Min(bounds.GetMaxY(), other.GetMaxY());

        // Z軸の重なり
        double overlapZ = Math.Max(bounds.GetMinZ(), other.GetMinZ());
        double overlapZEnd = Math.Min(bounds.GetMaxZ(), other.GetMaxZ());

        // 重なっているかどうか
        if (overlapX <= overlapXEnd && overlapY <= overlapYEnd && overlapZ <= overlapZEnd)
        {
            // 重なっているならその範囲を返す
            return new Envelope(overlapX, overlapY, overlapZ, overlapXEnd, overlapYEnd, overlapZEnd);
        }

        // 重なっていないならnull
        return null;
    }


    /// <summary>
    /// EnvelopeからRectangle2を作って返す
    /// </summary>
    public static Rectangle2 Footprint(this Envelope bounds)
    {
        // Drops the Z range; WithZRange goes the other way.
        return new Rectangle2(bounds.GetMinX(), bounds.GetMinY(), bounds.GetMaxX(), bounds.GetMaxY());
    }


    /// <summary>
    /// Rectangle2から四隅の点のリストを作る
    /// </summary>
    public static ReadOnlyPointList Corners(this Rectangle2 bounds)
    {
        // Rectangle2の四隅の座標を作り、それを配列から作って返す。
        var a0 = new Point2D( bounds.GetMinX(), bounds.GetMinY() );
        var a1 = new Point2D( bounds.GetMinX(), bounds.GetMaxY() );
        var a2 = new Point2D( bounds.GetMaxX(), bounds.GetMaxY() );
        var a3 = new Point2D( bounds.GetMaxX(), bounds.GetMinY() );

        // Consecutive points share a side, running (minX,minY), (minX,maxY), (maxX,maxY),
        // (maxX,minY), so the list traces the outline in order.
        return new ReadOnlyPointList(new Point2D[] { a0, a1, a2, a3 });
    }


    /// <summary>
    /// Envelopeの中から指定した座標に一番近い座標を返す
    /// </summary>
    public static Vector32 ClampPoint(this Envelope bounds, Vector32 point)
    {
        // X軸の値（Envelopeの中から座標の値に近い値の取得）
        double x = point.X;

        // Each axis is clamped to its min..max range. The empty inner branch keeps the value when
        // it is strictly inside; at or beyond max it becomes max, and at or below min it becomes
        // min. Example: X range 0..10 maps -3 to 0, 4 to 4 and 12 to 10.
        if (point.X > bounds.GetMinX())
        {
            if (point.X < bounds.GetMaxX())
            {
            }
            else
            {
                x = bounds.GetMaxX();
            }
        }
        else
        {
            x = bounds.GetMinX();
        }

        // Y軸の値（Envelopeの中から座標の値に近い値の取得）
        double y = point.Y;

        if (point.Y > bounds.GetMinY())
        {
            if (point.Y < bounds.GetMaxY())
            {
            }
            else
            {
                y = bounds.GetMaxY();
            }
        }
        else
        {
            y = bounds.GetMinY();
        }

        // Z軸の値（Envelopeの中から座標の値に近い値の取得）
        double z = point.Z;

        if (point.Z > bounds.GetMinZ())
        {
            if (point.Z < bounds.GetMaxZ())
            {
            }
            else
            {
                z = bounds.GetMaxZ();
            }
        }
        else
        {
            z = bounds.GetMinZ();
        }

        // The result is the point of the box nearest to point, and a point already inside comes
        // back unchanged.
        return new Vector32(x, y, z);
    }


    /// <summary>
    /// Rectangle2にzの範囲を足したEnvelopeを返す
    /// </summary>
    public static Envelope WithZRange(this Rectangle2 bounds, double minZ, double maxZ)
    {
        // minZ and maxZ are used as given, so the caller must keep them in order.
        return new Envelope(bounds.GetMinX(), bounds.GetMinY(), minZ, bounds.GetMaxX(), bounds.GetMaxY(), maxZ);
    }


    /// <summary>
    /// 半直線がEnvelopeに入る点を返す（交差しなければnull）
    /// </summary>
    public static Vector32? FirstHit(this Envelope bounds, Measurement2 ray)
    {
        // Item1 is the entry point, which RayHits sets to the origin itself when the origin is
        // inside the box. A null from RayHits means no hit.
        var hits = bounds.RayHits(ray);

        if (hits != null)
        {
            return hits.Item1;
        }

        return null;
    }


    /// <summary>
    /// 半直線がEnvelopeに入る点と出る点を返す（交差しなければnull）
    /// </summary>
    public static Tuple<Vector32, Vector32> RayHits(this Envelope bounds, Measurement2 ray)
    {
        // ray.Origin is the start and ray.Bounds is used as the direction vector, so points on the
        // ray are start + dir * t.
        var start = ray.Origin;
        var dir = ray.Bounds;

        // まず開始点がBOX内にあるか確認
        if (bounds.ContainsPoint(start))
        {
            // From inside, only the exit matters. For each moving axis the larger t is the plane
            // ahead of the start, and the smallest of those is where the ray first leaves.
            // Example: X range 0..4, start X 1 and direction (1, 0, 0) give t 3, so leave is at X
            // 4.
            var tmin = double.PositiveInfinity;

            // X軸方向の交点計算
            if (dir.X != 0)
            {
                double t1 = (bounds.GetMinX() - start.X) / dir.X;
                double t2 = (bounds.GetMaxX() - start.X) / dir.X;
                tmin = Math.Min(tmin, Math.Max(t1, t2));
            }
            // Y軸方向の交点計算
            if (dir.Y != 0)
            {
                double t1 = (bounds.GetMinY() - start.Y) / dir.Y;
                double t2 = (bounds.GetMaxY() - start.Y) / dir.Y;
                tmin = Math.Min(tmin, Math.Max(t1, t2));
            }
            // Z軸方向の交点計算
            if (dir.Z != 0)
            {
                double t1 = (bounds.GetMinZ() - start.Z) / dir.Z;
                double t2 = (bounds.GetMaxZ() - start.Z) / dir.Z;
                tmin = Math.Min(tmin, Math.Max(t1, t2));
            }
            // 入射点も出射点も計算
            var enter = start;
            // enter is the start itself, not a point on the box surface.
            var leave = start + VectorExtensions2.Scale(dir, tmin);

            return new Tuple<Vector32, Vector32>(enter, leave);
        }

        // 外部から始まる場合の通常探索
        var tmin2 = double.NegativeInfinity;
        // A start outside the box uses the same slab interval as IntersectsRay, returning null as
        // soon as a parallel axis misses.
        var tmax2 = double.PositiveInfinity;

        if (dir.X != 0)
        {
            double t1 = (bounds.GetMinX() - start.X) / dir.X;
            double t2 = (bounds.GetMaxX() - start.X) / dir.X;
            tmin2 = Math.Max(tmin2, Math.Min(t1, t2));
            tmax2 = Math.Min(tmax2, Math.Max(t1, t2));
        }
        else if (start.X < bounds.GetMinX() || start.X > bounds.GetMaxX())
        {
            return null; // 平行でボックスの範囲外
        }
        if (dir.Y != 0)
        {
            double t1 = (bounds.GetMinY() - start.Y) / dir.Y;
            double t2 = (bounds.GetMaxY() - start.Y) / dir.Y;
            tmin2 = Math.Max(tmin2, Math.Min(t1, t2));
            tmax2 = Math.Min(tmax2, Math.Max(t1, t2));
        }
        else if (start.Y < bounds.GetMinY() || start.Y > bounds.GetMaxY())
        {
            return null;
        }
        if (dir.Z != 0)
        {
            double t1 = (bounds.GetMinZ() - start.Z) / dir.Z;
            double t2 = (bounds.GetMaxZ() - start.Z) / dir.Z;
            tmin2 = Math.Max(tmin2, Math.Min(t1, t2));
            tmax2 = Math.Min(tmax2, Math.Max(t1, t2));
        }
        else if (start.Z < bounds.GetMinZ() || start.Z > bounds.GetMaxZ())
        {
            return null;
        }

        // 交点が有効かどうか
        if (tmax2 >= tmin2 && tmax2 >= 0)
        {
            // The interval was required to be non-empty and to end at or after the origin. Entry
            // and exit are the points at tmin2 and tmax2 along the direction.
            var enter = start + VectorExtensions2.Scale(dir, tmin2);
            var leave = start + VectorExtensions2.Scale(dir, tmax2);
            return new Tuple<Vector32, Vector32>(enter, leave);
        }

        return null;
    }


    /// <summary>
    /// 二つのRectangle2を包むRectangle2を作る
    /// </summary>
    private static Rectangle2 Union(Rectangle2 first, Rectangle2 second)
    {
        // 下限座標用：最小値を取得
        var minX = Math.Min(first.GetMinX(), second.GetMinX());
        // Takes the smaller minimum and the larger maximum on each axis, so the result contains
        // both inputs even when they are disjoint.
        var minY = Math.Min(first.GetMinY(), second.GetMinY());

        // 上限座標用：最大値を取得
        var maxX = Math.Max(first.GetMaxX(), second.GetMaxX());
        var maxY = Math.Max(first.GetMaxY(), second.GetMaxY());

        // 作った座標を返す
        return new Rectangle2(minX, minY, maxX, maxY);
    }


    /// <summary>
    /// 二つのEnvelopeを包むEnvelopeを作る
    /// </summary>
    private static Envelope Union(Envelope first, Envelope second)
    {
        // 下限座標用：最小値を取得
        var minX = Math.Min(first.GetMinX(), second.GetMinX());
        // Same per-axis minimum and maximum as the Rectangle2 overload, with Z added.
        var minY = Math.Min(first.GetMinY(), second.GetMinY());
        var minZ = Math.Min(first.GetMinZ(), second.GetMinZ());

        // 上限座標用：最大値を取得
        var maxX = Math.Max(first.GetMaxX(), second.GetMaxX());
        var maxY = Math.Max(first.GetMaxY(), second.GetMaxY());
        var maxZ = Math.Max(first.GetMaxZ(), second.GetMaxZ());

        // 作った座標を返す
        return new Envelope(minX, minY, minZ, maxX, maxY, maxZ);
    }


    /// <summary>
    /// Rectangle2のリストからRectangle2を作る
    /// </summary>
    private static Rectangle2 UnionCore(IEnumerable<Rectangle2> rectangles)
    {
        // result starts as null, so the first element is taken unchanged and each later one is
        // widened in by Union. An empty sequence returns null.
        Rectangle2 result = null;

        foreach (var current in rectangles)
        {
            result = result == null ? current : Union(result, current);
        }

        return result;
    }


    /// <summary>
    /// EnvelopeのリストからEnvelopeを作る
    /// </summary>
    private static Envelope UnionCore(IEnumerable<Envelope> envelopes)
    {
        // Same fold as the Rectangle2 version: null for an empty sequence, the first element as
        // the seed.
        Envelope result = null;

        foreach (var current in envelopes)
        {
            result = result == null ? current : Union(result, current);
        }

        return result;
    }
    #endregion


    #region 計算系の処理

    /// <summary>
    /// 点が三角形の内側にあるかどうか（重心座標で判定）
    /// </summary>
    private static bool IsInsideTriangle(Point2D point, TripleSet placement, Vector33 edgeA, Vector33 edgeB,
        double dot00, double dot01, double dot11, double invDenom)
    {
        // offset runs from placement.GetFirst() to the point in the XY plane. Its Z is 0, so any Z
        // component in edgeA or edgeB drops out of the dot products.
        Vector33 offset = new Vector33(point.X - placement.GetFirst().X,
            point.Y - placement.GetFirst().Y, 0);
        double dotA = VectorExtensions2.Dot(edgeA, offset);
        double dotB = VectorExtensions2.Dot(edgeB, offset);

        // u and v are barycentric weights built from the supplied dot00, dot01, dot11 and
        // invDenom, which must match edgeA and edgeB. u is tested before v is computed, so a point
        // failing on u skips the second product.
        double u = (dot00 * dotA - dot01 * dotB) * invDenom;
        if (u <= 0)
        {
            return false;
        }

        double v = (dot11 * dotB - dot01 * dotA) * invDenom;
        // The tests are strict: a point with u or v equal to 0, or with u + v equal to 1, lies on
        // an edge and is reported as outside.
        if (v <= 0 || u + v >= 1)
        {
            return false;
        }

        return true;
    }
    #endregion

    #endregion

    #endregion
}
