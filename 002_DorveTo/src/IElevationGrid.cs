/*
 * A disposable property bag over elevation data. It reads a float grid for an area at a requested
 * width and height, and reports minimum, maximum, average, no-data value, bounds and count.
 */
using System;

internal interface IElevationGrid : IPropertyBag, IDisposable
{
    float[,] ReadGrid(Rectangle2 area, int width, int height);
    double GetMinimum2();
    double GetNoDataValue2();
    bool HasData();
    double GetMaximum2();
    double GetAverage();
    Envelope GetBounds();
    int GetCount();
}
