/*
 * Asynchronously returns a list of lengths converted for an optional LengthUnit.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;

internal interface ILengthConverter
{
    Task<IReadOnlyList<double>> ConvertLengthsAsync(LengthUnit? unit);
}
