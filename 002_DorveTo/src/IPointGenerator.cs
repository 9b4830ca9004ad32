using System;
using System.Collections.Generic;

/// <summary>
/// Finds ground points inside a boundary; each result carries the point, whether it is added
/// (true) or removed (false), and the progress from 0 to 1.
/// </summary>
internal interface IPointGenerator
{
    IEnumerable<Tuple<Vector32, bool, double>> __n0de07469e050073f255164bb(ReadOnlyPointList inputPoints, double inputTolerance);
}
