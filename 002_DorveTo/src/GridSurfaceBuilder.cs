using System;
using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// Turns elevation and colour grids into flat arrays, walking rows and columns in the order the
/// coordinate axes give.
/// </summary>
internal sealed class GridSurfaceBuilder : IGeometryFactory
{
    /// <summary>
    /// Heights are scaled so zMin maps to 0 and zMax to 1; cells equal to NoDataValue take the
    /// scaled default height. The grid is read as square, with its side taken from the first
    /// dimension. When zMax equals zMin the scaled values are not finite.
    /// </summary>
    ElevationResult IGeometryFactory.CreateElevation(ElevationGrid elevationGrid, float zMin, float zMax)
    {
        var dimension = elevationGrid.GetHeights().GetLength(0);

        var heights = new float[dimension * dimension];

        var heightRange = zMax - zMin;
        var defaultHeight = (elevationGrid.NotAssignedSurface() - zMin) / heightRange;

        // Minimum and maximum are the scaled values actually written, including default heights.
        var maximum = float.MinValue;
        var minimum = float.MaxValue;

        var startX = StartX(elevationGrid.GetCoordinateSystemAxisX(), dimension);
        var startY = StartY(elevationGrid.GetCoordinateSystemAxisY(), dimension);
        var incrementX = IncrementX(elevationGrid.GetCoordinateSystemAxisX());
        var incrementY = IncrementY(elevationGrid.GetCoordinateSystemAxisY());
        var enableX = EnableX(elevationGrid.GetCoordinateSystemAxisX(), dimension);
        var enableY = EnableY(elevationGrid.GetCoordinateSystemAxisY(), dimension);

        var arrayIndex = 0;

        for (var y = startY; enableY(y); y += incrementY)
        {
            for (var x = startX; enableX(x); x += incrementX)
            {
                var height = defaultHeight;

                var gridHeight = elevationGrid.GetHeights()[y, x];

                if (gridHeight != elevationGrid.GetNoDataValue())
                {
                    height = (gridHeight - zMin) / heightRange;
                }

                heights[arrayIndex] = height;

                if (height > maximum)
                {
                    maximum = height;
                }

                if (height < minimum)
                {
                    minimum = height;
                }

                arrayIndex++;
            }
        }

        var size = (float)elevationGrid.GetBounds().GetWidth();
        // Spacing between samples, e.g. an extent of 100 over 101 samples gives 1.
        var elements = size / (dimension - 1);

        var normals = ToNormals(heights, dimension, elements, heightRange);
        var barycentricNormals = ToBarycentricNormals(heights, dimension, size);

        return new TerrainSamples(heights, normals, barycentricNormals, minimum, maximum);
    }

    BlobContentBase IGeometryFactory.CreateContent(SurveyGrid2 surveyGrid)
    {
        var dimensions = surveyGrid.GetColors().GetLength(0);

        // Three bytes per cell in red, green, blue order, with no padding between rows.
        var array = new byte[dimensions * dimensions * 3];

        var startX = StartX(surveyGrid.GetAxisX(), dimensions);
        var startY = StartY(surveyGrid.GetAxisY(), dimensions);
        var incrementX = IncrementX(surveyGrid.GetAxisX());
        var incrementY = IncrementY(surveyGrid.GetAxisY());
        var enableX = EnableX(surveyGrid.GetAxisX(), dimensions);
        var enableY = EnableY(surveyGrid.GetAxisY(), dimensions);

        var arrayIndex = 0;

        for (var y = startY; enableY(y); y += incrementY)
        {
            for (var x = startX; enableX(x); x += incrementX)
            {
                var color = surveyGrid.GetColors()[y, x];

                array[arrayIndex] = color.Red;
                array[arrayIndex + 1] = color.Green;
                array[arrayIndex + 2] = color.Blue;

                arrayIndex += 3;
            }
        }

        return new CachedBlobContent(array, surveyGrid.GetBounds());
    }

    /// <summary>
    /// Westing starts at the last column and walks down, so output rows always run in the same
    /// screen direction.
    /// </summary>
    private static int StartX(CoordinateSystemAxisX axisX, int dimension) =>
        axisX switch
        {
            CoordinateSystemAxisX.Easting => 0,
            CoordinateSystemAxisX.Westing => dimension - 1,
            _ => throw new ArgumentOutOfRangeException()
        };

    private static int IncrementX(CoordinateSystemAxisX axisX) =>
        axisX switch
        {
            CoordinateSystemAxisX.Easting => 1,
            CoordinateSystemAxisX.Westing => -1,
            _ => throw new ArgumentOutOfRangeException()
        };

    private static Func<int, bool> EnableX(CoordinateSystemAxisX axisX, int dimension) =>
        axisX switch
        {
            CoordinateSystemAxisX.Easting => x => x < dimension,
            CoordinateSystemAxisX.Westing => x => x >= 0,
            _ => throw new ArgumentOutOfRangeException()
        };

    /// <summary>
    /// Northing starts at the last row and walks down, so the first row written is the north edge.
    /// </summary>
    private static int StartY(CoordinateSystemAxisY axisY, int dimension) =>
        axisY switch
        {
            CoordinateSystemAxisY.Northing => dimension - 1,
            CoordinateSystemAxisY.Southing => 0,
            _ => throw new ArgumentOutOfRangeException()
        };

    private static int IncrementY(CoordinateSystemAxisY axisY) =>
        axisY switch
        {
            CoordinateSystemAxisY.Southing => 1,
            CoordinateSystemAxisY.Northing => -1,
            _ => throw new ArgumentOutOfRangeException()
        };

    private static Func<int, bool> EnableY(CoordinateSystemAxisY axisY, int dimension) =>
        axisY switch
        {
            CoordinateSystemAxisY.Southing => y => y < dimension,
            CoordinateSystemAxisY.Northing => y => y >= 0,
            _ => throw new ArgumentOutOfRangeException()
        };

    /// <summary>
    /// Central differences give each inner sample a normal. The larger the scale over spacing, the
    /// steeper it looks; the fixed 2 on the up axis is twice the sample spacing. Edge samples are
    /// then copied from their neighbours.
    /// </summary>
    private static float[] ToNormals(float[] heights, int dimension, float elements, float scale)
    {
        var normals = new float[heights.Length * 3];

        var dimensionMinusOne = dimension - 1;

        var scaleCorrectedForElements = scale / elements;

        for (var y = 1; y < dimensionMinusOne; ++y)
        {
            var yDimensions = y * dimension;
            var yDimensionsPlusOne = (y + 1) * dimension;
            var yDimensionsMinusOne = (y - 1) * dimension;

            for (var x = 1; x < dimensionMinusOne; ++x)
            {
                var leftHeight = heights[yDimensions + (x - 1)];
                var rightHeight = heights[yDimensions + (x + 1)];
                var upHeight = heights[yDimensionsPlusOne + x];
                var downHeight = heights[yDimensionsMinusOne + x];

                var normal = new Vector34((leftHeight - rightHeight) * scaleCorrectedForElements, 2f, (downHeight - upHeight) * scaleCorrectedForElements);

                normal.Normalize();

                var offset = 3 * (y * dimension + x);

                normals[offset] = normal.X;
                normals[offset + 1] = normal.Y;
                normals[offset + 2] = normal.Z;
            }
        }

        // The top and bottom rows copy the row next to them, skipping the corners.
        var del = 3 * dimension;

        for (var x = 1; x < dimensionMinusOne; ++x)
        {
            var dx = 3 * x;
            var dxAbove = dx + del;

            normals[dx] = normals[dxAbove];
            normals[dx + 1] = normals[dxAbove + 1];
            normals[dx + 2] = normals[dxAbove + 2];
        }

        for (var x = 1; x < dimensionMinusOne; ++x)
        {
            var dx = 3 * (dimensionMinusOne * dimension + x);
            var dxBelow = dx - del;

            normals[dx] = normals[dxBelow];
            normals[dx + 1] = normals[dxBelow + 1];
            normals[dx + 2] = normals[dxBelow + 2];
        }

        // The side columns run over every row, so the corners are filled here from their already
        // filled neighbours. For this to work, the row copies must run first.
        for (var y = 0; y < dimension; ++y)
        {
            var dx = 3 * (y * dimension);
            var dxRight = dx + 3;

            normals[dx] = normals[dxRight];
            normals[dx + 1] = normals[dxRight + 1];
            normals[dx + 2] = normals[dxRight + 2];
        }

        for (var y = 0; y < dimension; ++y)
        {
            var dx = 3 * (y * dimension + dimensionMinusOne);
            var dxRight = dx - 3;

            normals[dx] = normals[dxRight];
            normals[dx + 1] = normals[dxRight + 1];
            normals[dx + 2] = normals[dxRight + 2];
        }

        return normals;
    }

    /// <summary>
    /// Builds yaw and pitch data for the four quadrants of the cell from its corner, edge midpoint
    /// and centre heights.
    /// </summary>
    private static float[] ToBarycentricNormals(float[] heights, int dimension, float sizeIncreasePerLod)
    {
        var dimensionMinusOne = dimension - 1;
        var centreIndex = dimensionMinusOne / 2;

        // The first index steps by rows, so Height(x, y) reads row x, column y.
        float Height(int x, int y) => heights[x * dimension + y];

        var topLeftHeight = Height(0, 0);
        var bottomLeftHeight = Height(dimensionMinusOne, 0);
        var topRightHeight = Height(0, dimensionMinusOne);
        var bottomRightHeight = Height(dimensionMinusOne, dimensionMinusOne);
        var centreHeight = Height(centreIndex, centreIndex);
        var middleLeftHeight = Height(centreIndex, 0);
        var bottomMiddleHeight = Height(dimensionMinusOne, centreIndex);
        var middleRightHeight = Height(centreIndex, dimensionMinusOne);
        var topMiddleHeight = Height(0, centreIndex);

        var normalDispacement = NormalDisplacement(sizeIncreasePerLod);

        return BarycentricCellNormals(topLeftHeight, bottomLeftHeight, topRightHeight, bottomRightHeight, centreHeight, topMiddleHeight, bottomMiddleHeight, middleLeftHeight, middleRightHeight, normalDispacement);
    }

    private static float NormalDisplacement(float sizeIncreasePerLod)
    {
        // Half the diagonal of a square whose side is a quarter of the size, e.g. size 4 gives
        // sqrt(2).
        var hypotenuse = (float)Math
            .Sqrt(Math.Pow(sizeIncreasePerLod / 4f, 2) * 2);

        return hypotenuse;
    }

    private static float[] BarycentricCellNormals(
        float topLeftHeight,
        float bottomLeftHeight,
        float topRightHeight,
        float bottomRightHeight,
        float centreHeight,
        float topMiddleHeight,
        float bottomMiddleHeight,
        float middleLeftHeight,
        float middleRightHeight,
        float displacement)
    {
        // Stands in for the sine and cosine of flat quadrants. A sine or cosine is never larger
        // than 1, so 1000 marks the quadrant as having no yaw.
        const float maximumDeviation = 1000;

        Tuple<float, float> cornerHeightsToRotations(
            float leftHeight,
            float downHeight,
            float topHeight,
            float rightHeight,
            float normalDisplacement)
        {
            // Each side is pushed toward or away from the average in proportion to how far it
            // differs, then the pushes are summed into one tilt direction.
            var average = (leftHeight + downHeight + topHeight + rightHeight) / 4f;

            var conventionalLeftHeightOffset = Math.Abs(leftHeight - average);
            var conventionalTopHeightOffset = Math.Abs(topHeight - average);
            var conventionalRightHeightOffset = Math.Abs(rightHeight - average);
            var conventionalDownHeightOffset = Math.Abs(downHeight - average);

            var leftNormal = leftHeight < average
                ? new Vector34(-normalDisplacement, -conventionalLeftHeightOffset, -normalDisplacement)
                : new Vector34(normalDisplacement, -conventionalLeftHeightOffset, normalDisplacement);

            var topNormal = topHeight < average
                ? new Vector34(normalDisplacement, -conventionalTopHeightOffset, -normalDisplacement)
                : new Vector34(-normalDisplacement, -conventionalTopHeightOffset, normalDisplacement);

            var rightNormal = rightHeight < average
                ? new Vector34(normalDisplacement, -conventionalRightHeightOffset, normalDisplacement)
                : new Vector34(-normalDisplacement, -conventionalRightHeightOffset, -normalDisplacement);

            var downNormal = downHeight < average
                ? new Vector34(-normalDisplacement, -conventionalDownHeightOffset, normalDisplacement)
                : new Vector34(normalDisplacement, -conventionalDownHeightOffset, -normalDisplacement);

            var weightedAverage = leftNormal * conventionalLeftHeightOffset + downNormal * conventionalDownHeightOffset + topNormal * conventionalTopHeightOffset + rightNormal * conventionalRightHeightOffset;

            // With no horizontal part, yaw is undefined, so the quadrant is reported as flat.
            if (new Point22(weightedAverage.X, weightedAverage.Z) == new Point22(0f, 0f))
            {
                return null;
            }

            var north = new Vector34(1, 0, 0);
            var projectedInXZ = new Vector34(weightedAverage.X, 0, weightedAverage.Z);

            // The sign of the cross product's Y turns the unsigned angle into a signed yaw.
            var yaw = (Vector34.Cross(north, projectedInXZ).Y < 0 ? -1 : 1) * Vector34.AngleBetween(projectedInXZ, north);
            var pitch = Vector34.AngleBetween(weightedAverage, new Vector34(0, 1, 0));

            return new Tuple<float, float>(yaw, pitch);
        }

        var bottomLeft = cornerHeightsToRotations(middleLeftHeight, bottomLeftHeight, centreHeight, bottomMiddleHeight, displacement);

        var bottomLeftSine = maximumDeviation;
        var bottomLeftCosine = maximumDeviation;
        var bottomLeftPitch = 0f;

        if (bottomLeft != null)
        {
            var yaw = bottomLeft.Item1;

            bottomLeftPitch = bottomLeft.Item2;

            bottomLeftSine = (float)Math.Sin(yaw);

            bottomLeftCosine = (float)Math.Cos(yaw);
        }

        var bottomRight = cornerHeightsToRotations(centreHeight, bottomMiddleHeight, middleRightHeight, bottomRightHeight, displacement);

        var bottomRightSine = maximumDeviation;
        var bottomRightCosine = maximumDeviation;
        var bottomRightPitch = 0f;

        if (bottomRight != null)
        {
            var yaw = bottomRight.Item1;

            bottomRightPitch = bottomRight.Item2;

            bottomRightSine = (float)Math.Sin(yaw);

            bottomRightCosine = (float)Math.Cos(yaw);
        }

        var topLeft = cornerHeightsToRotations(topLeftHeight, middleLeftHeight, topMiddleHeight, centreHeight, displacement);

        var topLeftSine = maximumDeviation;
        var topLeftCosine = maximumDeviation;
        var topLeftPitch = 0f;

        if (topLeft != null)
        {
            var yaw = topLeft.Item1;

            topLeftPitch = topLeft.Item2;

            topLeftSine = (float)Math.Sin(yaw);

            topLeftCosine = (float)Math.Cos(yaw);
        }

        var topRight = cornerHeightsToRotations(topMiddleHeight, centreHeight, topRightHeight, middleRightHeight, displacement);

        var topRightSine = maximumDeviation;
        var topRightCosine = maximumDeviation;
        var topRightPitch = 0f;

        if (topRight != null)
        {
            var yaw = topRight.Item1;

            topRightPitch = topRight.Item2;

            topRightSine = (float)Math.Sin(yaw);

            topRightCosine = (float)Math.Cos(yaw);
        }

        // Twelve values grouped by kind: four sines, four cosines, then four pitches, each in
        // bottom-left, bottom-right, top-left, top-right order.
        var cellNormals = new float[]
        {
            bottomLeftSine,
            bottomRightSine,
            topLeftSine,
            topRightSine,

            bottomLeftCosine,
            bottomRightCosine,
            topLeftCosine,
            topRightCosine,

            bottomLeftPitch,
            bottomRightPitch,
            topLeftPitch,
            topRightPitch
        };

        return cellNormals;
    }
}
