using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;

/// <summary>
/// The contour intervals that the styling and toposurface tabs offer, in the unit they show.
/// </summary>
internal sealed class MeasurementService : ILengthConverter
{
    /// <summary>
    /// No list of intervals exists in the contour code (its settings hold one interval, 1 m by
    /// default): these are steps the tabs can offer, in metres (see README).
    /// </summary>
    private static readonly double[] IntervalsInMeters = { 0.1, 0.2, 0.25, 0.5, 1, 2, 2.5, 5, 10, 20, 25, 50 };

    /// <summary>Each interval in the given unit; no unit leaves them in metres.</summary>
    Task<IReadOnlyList<double>> ILengthConverter.ConvertLengthsAsync(LengthUnit? unit)
    {
        double factor = unit.HasValue ? unit.Value.GetLengthToDefaultConversionFactor() : 1d;
        IReadOnlyList<double> intervals = IntervalsInMeters.Select(meters => meters / factor).ToList();
        return Task.FromResult(intervals);
    }
}
