/*
 * Finds a closed boundary around a picked point in a height field, and offsets polygons, using
 * OpenCV raster operations throughout. Transform samples a square block of heights around the
 * point and maps a height window chosen by GetMinMax to an 8-bit image. It then runs Canny edges,
 * dilation and a border filter, and keeps the smallest outer contour that contains the point;
 * CalculateResult refills, dilates and retraces that contour, trims image corners, caps its area,
 * samples heights and remeshes it, and GrowBoundary returns the grown cluster around the point.
 * The two Offset methods rasterize a polygon, dilate it by the distance and trace it back,
 * restoring Z from the nearest original edge. Image rows are stored from the last grid row down,
 * so every pixel-to-world conversion flips Y, and Save and FinishDebug act only while DebugMode is
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OpenCvSharp;

using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;

/// <summary>
/// Holds no instance state; all helpers are static, and the only shared settings are the DebugMode
/// flag and the BpMin window size read by Save and FinishDebug.
/// </summary>
internal sealed class BoundaryExtractor : IGeometryTransformer
{
    #region interface: boundary polygon

    #region internal

    /// <summary>
    /// Returns null when no outer contour contains the point, or when CalculateResult or
    /// GrowBoundary reject the result.
    /// </summary>
    ItemSequence IGeometryTransformer.Transform(Point2D point, UnitSet unitSet, IMeasurementSource source)
    {
        // The search square spans 30 m on each side of the point, converted to the caller's length
        // unit, so the sampled block is 60 m wide.
        const double boundaryRange = 30;
        double boundaryRangeMeter = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, unitSet.LengthUnit, boundaryRange);
        var boundaryRect = new Rectangle2(
            point.X - boundaryRangeMeter, 
            point.Y - boundaryRangeMeter,
            point.X + boundaryRangeMeter,
            point.Y + boundaryRangeMeter);

        const double densityConstant = 0.2;
        double density = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, unitSet.LengthUnit, densityConstant);
        // The half-width and the pixel size use the same unit factor, so the image is about 300 by
        // 300 pixels in any unit: 60 m / 0.2 m = 300, and 196.85 ft / 0.656 ft also rounds to 300.
        int bitmapSize = (int)Math.Round(boundaryRangeMeter * 2.0 / density);
        var grids = source.GetSampleBlock(boundaryRect, bitmapSize, bitmapSize);
        // Contour pixel coordinates run from 0 to bitmapSize - 1, so these limits mark the image
        // border for RemoveBorderRuns.
        var maxY = bitmapSize - 1;
        var maxX = bitmapSize - 1;

        // The height window must cover at least 255 pixel sizes, so at the minimum window one gray
        // level equals one pixel size of height; in meters this is 0.2 * 255 = 51.
        float minimumHeightRange = (float)density * 255f;
        // 0.85 is the share of all samples at which GetMinMax may stop widening the window around
        // the center height.
        var minMax = GetMinMax(grids, minimumHeightRange, 0.85f);
        var min = minMax.Item1;
        var max = minMax.Item2;

        var bitmap = GetBitmap(grids, min, max);
        Save("1_original.png", bitmap);

        // Height represented by one gray level; for min 100 and max 151 it is 51 / 255 = 0.2.
        double widthConstant = (max - min) / 255d;

        Mat edge = new Mat();
        // Dividing by the height per gray level turns a fixed height change into gray units, so
        // the Canny thresholds follow terrain relief rather than image contrast; with density 0.2
        // and widthConstant 0.2 the high threshold is 12 and the low one 4.2.
        double highThreshold = 12 * density / widthConstant;
        double lowThreshold = 0.35*highThreshold;

        Cv2.Canny(bitmap, edge, lowThreshold, highThreshold, 3);
        Save("2_cannyEdgeBitmap.png", edge);

        Mat dilateEdge = new Mat();
        // An empty kernel makes OpenCV use a 3 by 3 rectangle, so edges thicken by one pixel on
        // each side and small gaps between edge fragments close before contours are traced.
        Cv2.Dilate(edge, dilateEdge, new Mat());
        Save("3_dilateEdgeBitmap.png", dilateEdge);

        // The tangent is a gray-level change per sample; with density equal to widthConstant it is
        // 2, about 63.4 degrees. It is the grouping tolerance handed to Filter.GetDenseGroup for
        // the border rows and columns.
        var densityAngle = Angle.FromTangent(2.0 * density / widthConstant);

        // Sets border pixels to edge wherever the gray profile along the image border falls
        // outside the dense groups, so those border stretches join the edge network before
        // contours are traced.
        Mat broderEdgeChecked = FilterBroader(dilateEdge, bitmap, densityAngle);
        Save("4_broderEdgeChecked.png", broderEdgeChecked);

        // CComp retrieval gives a two-level hierarchy, so a Parent of -1 marks an outer contour
        // and holes are skipped below.
        Cv2.FindContours(broderEdgeChecked, out var allBoundaries, out var boundaryTypes, RetrievalModes.CComp, ContourApproximationModes.ApproxSimple);

        Point[] boundary = null;
        double minimumError = double.MaxValue;
        int boundaryCount = 0;
        // Among outer contours whose world polygon contains the point, the one with the smallest
        // area wins, which picks the tightest region when several enclose it.
        for (int i = 0; i < allBoundaries.Length; i++)
        {
            if (boundaryTypes[i].Parent == -1)
            {
                // The trimmed pixel contour is kept rather than the world polygon, because
                // CalculateResult rasterizes it again; both limits are equal since the image is
                // square.
                var trimmed = RemoveBorderRuns(allBoundaries[i], maxX, maxY);
                var b = GeometryExtensions5.BuildPolygon(trimmed.Select(c => TransformBack(c, maxY, grids)));
                if (b != null && GeometryExtensions5.ContainsPoint(b, point))
                {
                    boundaryCount++;
                    // The polygon area is the selection score.
                    double error = GeometryExtensions5.ComputeArea(b);
                    if (error < minimumError)
                    {
                        boundary = trimmed;
                        minimumError = error;
                    }
                }
            }
        }
        ItemSequence result = null;
        if (boundary != null)
        {
            result = CalculateResult(grids, point, boundary, DebugMode, source, unitSet);
            // 0.5 is the growth passed to ClusterExtensions.GrowCluster for the cluster holding
            // the point.
            result = GrowBoundary(result, point, 0.5);
        }
        // Waits for a key and closes the debug windows when DebugMode is set; this runs whether or
        // not a boundary was found.
        FinishDebug();

        return result;
    }

    /// <summary>
    /// Rasterizes the polygon at the given resolution, dilates it by distance and traces the first
    /// outer contour back to world coordinates; returns null when no outer contour yields an
    /// outline.
    /// </summary>
    ReadOnlyPointList IGeometryTransformer.Offset(ReadOnlyPointList polygon, double distance, double resolution)
    {
        Rectangle2 bounds = GeometryExtensions5.ToShape(polygon);
        // Padding by twice the distance leaves room for the dilation, so the grown shape stays
        // clear of the image border.
        double margin = distance * 2d;
        var extent = new Rectangle2(
            bounds.GetMinX() - margin,
            bounds.GetMinY() - margin,
            bounds.GetMaxX() + margin,
            bounds.GetMaxY() + margin);

        double cellSize = resolution;
        // The extent is trimmed to whole cells: for width 10.3 and cell 1, columns is 11 and the
        // maximum X becomes minX + 10.
        int columns = (int)Math.Floor(extent.GetWidth() / cellSize) + 1;
        int rows = (int)Math.Floor(extent.GetHeight() / cellSize) + 1;
        double extentMaxX = extent.GetMinX() + (columns - 1) * cellSize;
        double extentMaxY = extent.GetMinY() + (rows - 1) * cellSize;
        extent = new Rectangle2(extent.GetMinX(), extent.GetMinY(), extentMaxX, extentMaxY);
        double width = extent.GetWidth();
        double height = extent.GetHeight();

        Point[][] pis = new Point[1][];
        // Maps X from [minX, maxX] onto [0, columns] and flips Y so the top image row is the
        // largest Y, matching the inverse mapping used on the traced contour.
        pis[0] = polygon
            .Select(p => new Point(
                (p.X - extent.GetMinX()) / width * columns,
                (extent.GetMaxY() - p.Y) / height * rows))
            .ToArray();

        Mat boundaryIn = new Mat(rows, columns, MatType.CV_8UC1, new Scalar(0));
        Cv2.FillPoly(boundaryIn, pis, new Scalar(255));
        Save("5_fillPoly.png", boundaryIn);

        // Each 3 by 3 dilation grows the mask by one cell, so the iteration count rounds the
        // distance up to whole cells; distance 2.5 with cell 1 gives 3 iterations.
        int iterations = (int)Math.Ceiling(distance / cellSize);
        Mat dilatedBoundary = new Mat();
        Cv2.Dilate(boundaryIn, dilatedBoundary, new Mat(), null, iterations);
        Save("6_dilatedBoundary", dilatedBoundary);

        Cv2.FindContours(dilatedBoundary, out Point[][] edges, out var types, RetrievalModes.CComp, ContourApproximationModes.ApproxSimple);
        for (var index = 0; index < edges.Length; index++)
        {
            if (types[index].Parent == -1)
            {
                var outline = GeometryExtensions5.BuildPolygon(edges[index].Select(c =>
                {
                    double x = c.X;
                    double y = c.Y;
                    // Inverse of the forward mapping: pixel column c returns to minX + c / columns
                    // * width, and pixel row r to maxY - r / rows * height.
                    return new Point2D(
                        extent.GetMinX() + x / columns * width,
                        extent.GetMinY() + (1d - y / rows) * height);
                }));
                // Ten times the resolution is the value handed to DelayedOperations.RunWithDelay
                // with the traced outline; a null return moves on to the next outer contour.
                outline = DelayedOperations.RunWithDelay(outline, resolution * 10d, null);
                if (outline != null)
                {
                    // Debug windows are closed on both return paths.
                    FinishDebug();
                    return outline;
                }
            }
        }

        FinishDebug();
        return null;
    }

    /// <summary>
    /// Offsets the outline in plan with the polygon overload, then gives each new vertex the height
    /// interpolated along the nearest edge of the original outline.
    /// </summary>
    ItemSequence IGeometryTransformer.Offset(ItemSequence items, double distance, double resolution)
    {
        ReadOnlyPointList outline = GeometryExtensions5.ToPolygon(items);
        ReadOnlyPointList offsetOutline = ((IGeometryTransformer)this).Offset(outline, distance, resolution);

        // Keyed by plan position to recover Z for edge endpoints; Dictionary.Add throws if two
        // items share the same X and Y.
        IDictionary<Point2D, Vector32> vertices = new Dictionary<Point2D, Vector32>();
        foreach (Vector32 vertex in items)
        {
            vertices.Add(GeometryHelper.ToPoint2D(vertex), vertex);
        }

        IReadOnlyList<PointPair2> edges = GeometryExtensions5.GetEdges(outline);
        var result = new List<Vector32>(offsetOutline.Count);
        foreach (Point2D offsetPoint in offsetOutline)
        {
            Point2D nearest = Point2D.CreateEmpty();
            PointPair2 nearestEdge = default(PointPair2);
            double minimumDistance = double.MaxValue;
            // Nearest edge by brute force: each offset vertex is tested against every original
            // edge, so cost grows with the product of both vertex counts.
            foreach (PointPair2 edge in edges)
            {
                Point2D projected = GeometryExtensions3.ProjectPoint(edge, offsetPoint, true);
                double currentDistance = GeometryHelper.Distance(projected, offsetPoint);
                if (currentDistance < minimumDistance)
                {
                    minimumDistance = currentDistance;
                    nearest = projected;
                    nearestEdge = edge;
                }
            }

            // Linear interpolation along the nearest edge: an edge from Z 10 to Z 20 with the
            // projection 30 percent along gives 10 * 0.7 + 20 * 0.3 = 13.
            double ratio = GeometryHelper.Distance(nearestEdge.Start, nearest) / nearestEdge.Length();
            // Both edge endpoints must be keys of vertices, so this relies on ToPolygon and
            // GetEdges keeping the original coordinates exactly.
            double z = vertices[nearestEdge.Start].Z * (1d - ratio) + vertices[nearestEdge.End].Z * ratio;
            result.Add(new Vector32(offsetPoint.X, offsetPoint.Y, z));
        }

        return GeometryExtensions5.BuildRing(result);
    }

    #endregion

    #region private


    #region function

    /// <summary>
    /// Image row 0 holds the last grid row, so the row is flipped with maxY - pixel.Y before
    /// GridExtensions.ToGridPoint turns row and column into a plan position.
    /// </summary>
    private static Point2D TransformBack(Point pixel, int maxY, ElevationGrid grids)
    {
        Point2D position = GridExtensions.ToGridPoint(grids, maxY - pixel.Y, pixel.X);
        return new Point2D(position.X, position.Y);
    }

    /// <summary>
    /// Works on a copy so the dilated edge image stays untouched. Top and bottom rows are filtered
    /// first, then left and right columns, with gray values read from the height image, not the
    /// edge image.
    /// </summary>
    private static Mat FilterBroader(Mat dilateEdge, Mat bitmap, Angle broaderDensity)
    {
        Mat result = new Mat();
        dilateEdge.CopyTo(result);

        FilterBorderLine(result, bitmap, broaderDensity, 0);
        FilterBorderLine(result, bitmap, broaderDensity, dilateEdge.Rows - 1);

        FilterLine(result, bitmap, broaderDensity, 0);
        FilterLine(result, bitmap, broaderDensity, dilateEdge.Cols - 1);

        return result;
    }

    /// <summary>
    /// Treats one image column as a profile of (row, gray) samples; rows that Filter.GetDenseGroup
    /// places in no group are set to 255 in the edge image.
    /// </summary>
    private static void FilterLine(Mat edgeBitmap, Mat bitmap, Angle density, int colIndex)
    {
        var allRowColorValues = new Point2[edgeBitmap.Rows];
        for (int rowIndex = 0; rowIndex < edgeBitmap.Rows; rowIndex++)
        {
            float colorValue = bitmap.At<byte>(rowIndex, colIndex);
            allRowColorValues[rowIndex] = new Point2(rowIndex, colorValue);
        }
        
        // Only the X of each grouped value is used, which is the row index stored when the profile
        // was built.
        var allDenseGroupValues = Filter.GetDenseGroup(new IndexedValueSource(allRowColorValues), density)
            .GetGroupsAllValues()
            .Select(d => (int)d.GetX())
            .ToHashSet();

        for (int rowIndex = 0; rowIndex < edgeBitmap.Rows; rowIndex++)
        {
            if (!allDenseGroupValues.Contains(rowIndex))
            {
                edgeBitmap.Set(rowIndex, colIndex, (byte)255);
            }
        }
    }

    /// <summary>
    /// Same as FilterLine but along one image row, with the column index as the sample position.
    /// </summary>
    private static void FilterBorderLine(Mat edgeBitmap, Mat bitmap, Angle density, int rowIndex)
    {
        var allColValues = new Point2[edgeBitmap.Cols];
        for (int colIndex = 0; colIndex < edgeBitmap.Cols; colIndex++)
        {
            float colorValue = bitmap.At<byte>(rowIndex, colIndex);
            allColValues[colIndex] = new Point2(colIndex, colorValue);
        }

        var allDenseGroupValues = Filter.GetDenseGroup(new IndexedValueSource(allColValues), density)
            .GetGroupsAllValues()
            .Select(d => (int)d.GetX())
            .ToHashSet();

        for (int colIndex = 0; colIndex < edgeBitmap.Cols; colIndex++)
        {
            if (!allDenseGroupValues.Contains(colIndex))
            {
                edgeBitmap.Set(rowIndex, colIndex, (byte)255);
            }
        }
    }


    /// <summary>
    /// Resizes the image so its longer side is BpMin pixels and opens a named window; a 400-row by
    /// 200-column image is shown as 800 rows by 400 columns. Nothing happens unless DebugMode is
    /// set.
    /// </summary>
    private static void Save(string title, Mat bitmap)
    {
        if (DebugMode)
        {
            int rows = bitmap.Size(0);
            int cols = bitmap.Size(1);

            int showRows;
            int showCols;

            if (rows > cols)
            {
                showRows = BpMin;
                showCols = (int)((double)cols / (double)rows * BpMin);
            }
            else
            {
                showCols = BpMin;
                showRows = (int)((double)rows / (double)cols * BpMin);
            }

            Mat showBitmap = new Mat();
            Cv2.Resize(bitmap, showBitmap, new Size(showCols, showRows), interpolation: InterpolationFlags.Linear);

            var window = new Window(title, showBitmap);
        }
    }

    /// <summary>
    /// Waits without limit for a key, then closes every window Save opened.
    /// </summary>
    private static void FinishDebug()
    {
        if (DebugMode)
        {
            Cv2.WaitKey(0);
            Cv2.DestroyAllWindows();
        }
    }

    /// <summary>
    /// Clamps each height into [min, max] and scales it to 0..255 with truncation; with min 100 and
    /// max 151, a height of 125.5 gives 25.5 / 51 * 255 = 127.5, stored as 127.
    /// </summary>
    private static Mat GetBitmap(ElevationGrid grids, float min, float max)
    {
        float[,] values = grids.GetHeights();
        var colorValues = new byte[values.Length];

        float marginHeight = max - min;

        int nextIndex = 0;
        // Rows are written from the last height row to the first, so image row 0 is grid row
        // GetLength(0) - 1; TransformBack undoes this flip.
        for (int y = values.GetLength(0) - 1; y >= 0; y--)
        {
            for (int x = 0; x < values.GetLength(1); x++)
            {
                var gridValue = values[y, x];
                // No-data cells take the NotAssignedSurface height before clamping, so they land
                // wherever that height falls in the window.
                if (gridValue == grids.GetNoDataValue())
                {
                    gridValue = grids.NotAssignedSurface();
                }
                
                var upperBoundaryValue = Math.Min(max, Math.Max(min, gridValue));
                var colorValue = (byte)((upperBoundaryValue - min) / marginHeight * 255);
                colorValues[nextIndex] = colorValue;
                nextIndex++;
            }
        }

        return Mat.FromPixelData(values.GetLength(0), values.GetLength(1), MatType.CV_8UC1, colorValues);
    }

    /// <summary>
    /// Returns the full height range when it is already narrow; otherwise it returns a window from
    /// a 2000-bin histogram, centered on the height of the middle sample. GetBitmap maps that
    /// window to gray levels.
    /// </summary>
    private static (float, float) GetMinMax(ElevationGrid grids, float minimumHeightRange, float coverage)
    {
        float[,] values = grids.GetHeights();
        float[] flattenedValues = new float[values.Length];
        float min = float.MaxValue;
        float max = float.MinValue;
        int nextIndex = 0;
        // Same bottom-up row order as GetBitmap, so the middle pixel read below is the same sample
        // in both.
        for (var y = values.GetLength(0) - 1; y >= 0; y--)
        {
            for (var x = 0; x < values.GetLength(1); x++)
            {
                var value = values[y, x];
                if (value == grids.GetNoDataValue())
                {
                    value = grids.NotAssignedSurface();
                }

                flattenedValues[nextIndex] = value;
                nextIndex++;
                if (value < min)
                {
                    min = value;
                }
                if (value > max)
                {
                    max = value;
                }
            }
        }

        // 범위가 너무 작으면 히스토그램을 계산하지 않고 min, max가 경계
        float heightRange = max - min;
        if (heightRange <= minimumHeightRange)
        {
            return (min, max);
        }

        // 히스토그램 계산 (Bitmap으로 변환)
        const int histRange = 2000;
        // The float heights, with no-data already replaced, become a single-channel image for
        // CalcHist.
        Mat heightBitmap = Mat.FromPixelData(values.GetLength(0), values.GetLength(1), MatType.CV_32F, flattenedValues);
        Mat histogram = new Mat();
        int[] histSize = new[] { histRange };
        var histRange1 = new Rangef(min, max);
        var ranges = new[] { histRange1 };
        var channels = new[] { 0 };
        Cv2.CalcHist(new[] { heightBitmap }, channels, null, histogram, 1, histSize, ranges);

        // Bin of the center sample; Math.Min keeps a height equal to max in the last bin, where
        // the formula alone would give 2000.
        int currentCenterIndex = Math.Min((int) ((heightBitmap.At<float>(heightBitmap.Rows / 2, heightBitmap.Cols / 2) - min)/ heightRange * histRange), histRange-1);
        float interval = heightRange / histRange;
        int allPixelCount = heightBitmap.Rows * heightBitmap.Cols;

        int peakCenterIndex = currentCenterIndex;
        int peakCenterIndex2 = currentCenterIndex;

        float addedColorValueCount = histogram.At<float>(peakCenterIndex);
        float currentHeightRange = interval;
        float currentAccPercent = addedColorValueCount / allPixelCount;
        // Widens the window by one bin on each side per pass until it spans minimumHeightRange or
        // holds the coverage share of all samples, whichever comes first; at a histogram end only
        // the open side grows. For range 100 and minimum 51, the bin width is 0.05, so without
        // earlier coverage the loop stops at about 1020 bins.
        while (currentHeightRange < minimumHeightRange && currentAccPercent < coverage)
        {
            if (peakCenterIndex > 0)
            {
                peakCenterIndex--;
                addedColorValueCount += histogram.At<float>(peakCenterIndex);
            }
            if (peakCenterIndex2 < histRange - 1)
            {
                peakCenterIndex2++;
                addedColorValueCount += histogram.At<float>(peakCenterIndex2);
            }
            currentHeightRange = interval * (peakCenterIndex2 - peakCenterIndex + 1);
            currentAccPercent = addedColorValueCount / allPixelCount;
        }

        // The upper limit uses the lower edge of the last bin, and both limits are clamped to the
        // full range.
        var finalMin = Math.Max(min, min + peakCenterIndex * interval);
        var finalMax = Math.Min(max, min + peakCenterIndex2 * interval);

        return (finalMin, finalMax);
    }

    /// <summary>
    /// Drops each vertex whose previous and next neighbors lie on the same image edge as itself, so
    /// straight runs along the border keep only their end vertices; in (0,5), (0,6), (0,9) the
    /// middle one goes. The contour is treated as closed, so the first and last vertices are
    /// neighbors.
    /// </summary>
    private static Point[] RemoveBorderRuns(Point[] contour, int maxY, int maxX)
    {
        var result = new List<Point>();
        int previousIndex = contour.Length - 1;
        for (int index = 0; index < contour.Length; index++)
        {
            int nextIndex = (index + 1) % contour.Length;
            Point previous = contour[previousIndex];
            Point current = contour[index];
            Point next = contour[nextIndex];

            bool keep = true;
            if (current.X == 0 && previous.X == 0 && next.X == 0)
            {
                keep = false;
            }
            if (current.X == maxX && previous.X == maxX && next.X == maxX)
            {
                keep = false;
            }
            if (current.Y == 0 && previous.Y == 0 && next.Y == 0)
            {
                keep = false;
            }
            if (current.Y == maxY && previous.Y == maxY && next.Y == maxY)
            {
                keep = false;
            }
            if (keep)
            {
                result.Add(current);
            }
            previousIndex = index;
        }
        return result.ToArray();
    }

    private static ItemSequence CalculateResult(Mat unused, Point2D point, Point[] boundary, bool debug, ElevationGrid grids, IMeasurementSource source, UnitSet unitSet)
    {
        return CalculateResult(grids, point, boundary, debug, source, unitSet);
    }

    /// <summary>
    /// Returns null on a null boundary, when no outer contour of the dilated mask contains the
    /// point, or when the outline covers 1600 square meters or more.
    /// </summary>
    private static ItemSequence CalculateResult(ElevationGrid grids, Point2D point, Point[] boundary, bool debug, IMeasurementSource source, UnitSet unitSet)
    {
        if (boundary == null)
        {
            return null;
        }

        var maxX = GridExtensions.GetRowLength(grids) - 1;
        var maxY = GridExtensions.GetColumnCount(grids) - 1;

        Point[][] pis = new Point[1][];
        pis[0] = boundary;
        // The boundary is filled into a mask with the grid's row and column counts, so pixel
        // coordinates map back through TransformBack.
        Mat boundaryIn = new Mat(grids.GetHeights().GetLength(0), grids.GetHeights().GetLength(1), MatType.CV_8UC1, new Scalar(0));
        Cv2.FillPoly(boundaryIn, pis, new Scalar(255));
        if (debug)
        {
            Save("5_fillPoly.png", boundaryIn);
        }

        Mat dilatedBoundary = new Mat();
        // Two 3 by 3 dilations grow the filled region by two pixels, closing narrow slits before
        // it is traced again.
        Cv2.Dilate(boundaryIn, dilatedBoundary, new Mat(), null, 2);
        if (debug)
        {
            Save("6_dilatedBoundary", dilatedBoundary);
        }

        Cv2.FindContours(dilatedBoundary, out Point[][] edges, out var types, RetrievalModes.CComp, ContourApproximationModes.ApproxSimple);
        Point[] edge = null;
        double minimumError = Double.MaxValue;
        for (var index = 0; index < edges.Length; index++)
        {
            if (types[index].Parent == -1)
            {
                Point[] outerEdge = edges[index];

                var outerBorderLine = GeometryExtensions5.BuildPolygon(outerEdge.Select(c => TransformBack(c, maxX, grids)));

                bool containsPoint = false;
                if (outerBorderLine != null)
                {
                    containsPoint = GeometryExtensions5.ContainsPoint(outerBorderLine, point);
                }
                if (containsPoint)
                {
                    double currentError = GeometryExtensions5.ComputeArea(outerBorderLine);
                    if (currentError < minimumError)
                    {
                        edge = outerEdge;
                        minimumError = currentError;
                    }
                }
            }
        }

        ItemSequence result = null;
        if (edge != null)
        {
            // Corners are pixels on two image edges at once; border pixels lie on at least one
            // edge.
            bool isCorner(Point p) => (p.X == 0 || p.X == maxX) && (p.Y == 0 || p.Y == maxY);
            bool isOnBorder(Point p) => p.X == 0 || p.X == maxX || p.Y == 0 || p.Y == maxY;

            // For a 300 by 300 mask, the spatial index cell size is 600 / 8 = 75 pixels, with up
            // to 50 segments per cell.
            double cellSize = (dilatedBoundary.Rows + dilatedBoundary.Cols) / 8d;
            int cellCapacity = 50;
            var segmentIndex = new SegmentIndex2(cellSize, cellCapacity);

            var cornerIndices = new List<int>();
            // Segments touching a corner vertex stay out of the index, so a corner's shortcut is
            // checked only against the rest of the outline.
            for (int i = 0; i < edge.Length; i++)
            {
                Point current = edge[i];
                if (isCorner(current))
                {
                    cornerIndices.Add(i);
                }
                else
                {
                    int nextIndex = (i + 1) % edge.Length;
                    Point next = edge[nextIndex];
                    if (!isCorner(next))
                    {
                        var segment = new PointPair2(new Point2D(current.X, current.Y), new Point2D(next.X, next.Y));
                        segmentIndex.AddSite(segment);
                    }
                }
            }

            var removedIndices = new List<int>();
            // A corner is cut off by joining its neighbors when SegmentIndex2.HasNearestSite
            // reports no site for that shortcut; each accepted shortcut is added, so later
            // shortcuts are checked against it.
            foreach (int cornerIndex in cornerIndices)
            {
                int previousIndex = cornerIndex - 1;
                if (previousIndex == -1)
                {
                    previousIndex = edge.Length - 1;
                }
                int nextIndex = (cornerIndex + 1) % edge.Length;
                Point previous = edge[previousIndex];
                Point next = edge[nextIndex];
                var shortcut = new PointPair2(new Point2D(previous.X, previous.Y), new Point2D(next.X, next.Y));
                if (!segmentIndex.HasNearestSite(shortcut, false))
                {
                    removedIndices.Add(cornerIndex);
                    segmentIndex.AddSite(shortcut);
                }
            }

            if (removedIndices.Any())
            {
                // Removing in descending order keeps the remaining indices valid: for corners 2
                // and 7, index 7 goes first, then 2.
                removedIndices.Sort();
                removedIndices.Reverse();
                var remaining = edge.ToList();
                foreach (int removedIndex in removedIndices)
                {
                    remaining.RemoveAt(removedIndex);
                }
                edge = remaining.ToArray();
            }

            // Records each vertex that starts a step lying wholly on the image border; the indices
            // refer to the trimmed edge array and are passed on to the remesh step.
            var borderIndices = new List<int>();
            for (int i = 0; i < edge.Length; i++)
            {
                if (isOnBorder(edge[i]))
                {
                    int nextIndex = (i + 1) % edge.Length;
                    if (isOnBorder(edge[nextIndex]))
                    {
                        borderIndices.Add(i);
                    }
                }
            }

            var outline = GeometryExtensions5.BuildPolygon(edge.Select(c => TransformBack(c, maxX, grids)));

            // 1600 square meters, a 40 by 40 m area, converted to the caller's area unit; outlines
            // this large are rejected.
            var boundaryAreaMaximumValue = MeasurementSystemHelper.ConvertTo(AreaUnit.SquareMeter, unitSet.AreaUnit, 1600d);
            if (GeometryExtensions5.ComputeArea(outline) >= boundaryAreaMaximumValue)
            {
                return null;
            }

            var boundaryMaximumMarginSquare = MeasurementSystemHelper.ConvertTo(AreaUnit.SquareMeter, unitSet.AreaUnit, 0.1);
            // 0.1 square meters in the caller's area unit is the value handed to
            // DelayedOperations.RunWithDelay; each remaining vertex then gets its height from
            // source.ComputeValue before the ring is remeshed.
            outline = DelayedOperations.RunWithDelay(outline, boundaryMaximumMarginSquare, null);
            result = RemeshBoundary(
                GeometryExtensions5.BuildRing(outline.Select(p => new Vector32(p.X, p.Y, source.ComputeValue(p)))),
                borderIndices,
                source,
                unitSet);
        }

        return result;
    }

    /// <summary>
    /// Rebuilds plan-view clusters from the ring, grows the first one that contains the point by
    /// growth, and maps the grown positions back to the original 3D vertices; returns null on null
    /// input or when no cluster contains the point.
    /// </summary>
    private static ItemSequence GrowBoundary(ItemSequence boundary, Point2D point, double growth)
    {
        if (boundary == null)
        {
            return null;
        }

        var vertices = new Dictionary<Point2D, Vector32>();
        foreach (Vector32 vertex in boundary)
        {
            vertices.Add(GeometryHelper.ToPoint2D(vertex), vertex);
        }

        MeshTopology topology = PolygonPathBuilder.BuildPolygonPaths(GeometryExtensions5.ToPolygon(boundary));
        List<ReadOnlyPointList> clusters = ClusterExtensions.ToPointClusters(topology);
        for (int i = 0; i < clusters.Count; i++)
        {
            if (GeometryExtensions5.ContainsPoint(clusters[i], point))
            {
                // Every position from GrowCluster must be an original vertex position, since the
                // dictionary indexer throws on unknown keys.
                return GeometryExtensions5.BuildRing(ClusterExtensions.GrowCluster(topology, i, growth).Select(p => vertices[p]));
            }
        }
        return null;
    }

    /// <summary>
    /// Remeshes the ring with 0.05 m spacing and a 70 degree angle, both converted to the caller's
    /// units; Interpolator.RemeshConvexHull reads heights through source.ComputeRangeValue and
    /// receives borderIndices unchanged.
    /// </summary>
    private static ItemSequence RemeshBoundary(ItemSequence sourceBoundary, List<int> borderIndices, IMeasurementSource source, UnitSet unitSet)
    {
        double minimumDistance = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, unitSet.LengthUnit, 0.05);
        double ifExtendAndMinimumDistance = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, unitSet.LengthUnit, 0.05);
        return Interpolator.RemeshConvexHull(sourceBoundary, minimumDistance, (x, y) => source.ComputeRangeValue(x, y),
            ifExtendAndMinimumDistance, Angle.FromDegrees(70d), borderIndices);
    }
#endregion

    #region variable

#pragma warning disable CS0162 // 접근할 수 없는 코드가 있습니다.
    /// <summary>
    /// Static flag read by Save, FinishDebug and Transform; while it is false, no window opens and
    /// nothing waits for a key.
    /// </summary>
    private readonly static bool DebugMode = false;
#pragma warning restore CS0162 // 접근할 수 없는 코드가 있습니다.
    /// <summary>
    /// 디버깅시 보여지는 창의 단일 변의 최대 픽셀 수
    /// </summary>
    private const int BpMin = 800;

    #endregion

    #endregion interface(public, private)

    #endregion
}
