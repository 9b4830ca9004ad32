using System;

/// <summary>
/// A surface that can be sampled for a value (an elevation) at a point or over a grid. The source
/// is disposed when its user is done with it.
/// </summary>
internal interface IMeasurementSource : IDisposable
{
    int GetFirstIndex();
    int GetLastIndex();
    double GetCurrentValue();
    double ComputeRangeValue(double x, double y);
    double ComputeValue(Point2D xy);
    double? ComputeValueOrNull(Point2D coordinate);
    Vector32 GetCoordinateWithValue(double x, double y);
    Vector32 GetCoordinateWithValue(Point2D coordinate);
    ElevationGrid GetSampleAt(Rectangle2 extent, int gridSize);
    ElevationGrid GetSampleBlock(Rectangle2 extent, int rows, int columns);
}
