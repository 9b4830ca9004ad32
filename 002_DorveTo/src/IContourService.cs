using System.Collections.Generic;

internal sealed class IContourService : ISeriesCombiner
{
    ICurveAdjuster ISeriesCombiner.Combine(IEnumerable<double> first, IEnumerable<double> second)
    {
        return new CubicInterpolator(first, second);
    }
}
