/*
 * Combines two sequences of doubles into one ICurveAdjuster result.
 */
using System.Collections.Generic;

internal interface ISeriesCombiner
{
    ICurveAdjuster Combine(IEnumerable<double> first, IEnumerable<double> second);
}
