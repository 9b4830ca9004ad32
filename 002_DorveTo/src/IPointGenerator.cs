using System;
using System.Collections.Generic;

/// <summary>
/// Finds ground points inside a boundary; each result carries the point, whether it is added
/// (true) or removed (false), and the progress from 0 to 1.
/// </summary>
internal interface IPointGenerator
{
    IEnumerable<Tuple<Vector32, bool, double>> GeneratePoints(ReadOnlyPointList inputPoints, double inputTolerance);
}
