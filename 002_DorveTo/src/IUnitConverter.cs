/*
 * Applies a change between two optional UnitSet values to a measurement source, a single item, or
 * a composite item asynchronously with progress reporting.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;

internal interface IUnitConverter
{
    void ApplyUnits(UnitSet? from, UnitSet? to, IMeasurementSource source);
    void ApplyUnitsTo(UnitSet? from, UnitSet? to, IPropertyProvider item, IMeasurementSource source);
    /// <summary>
    /// The sourceSelector picks an IMeasurementSource per HighlightFeature, and progress receives a
    /// double for each report; both are callbacks supplied by the caller.
    /// </summary>
    Task ApplyUnitsAsync(UnitSet? from, UnitSet? to, ICompositeItem item, IMeasurementSource source, Func<HighlightFeature, IMeasurementSource> sourceSelector, Func<double, Task> progress);
    /// <summary>
    /// Same inputs as ApplyUnitsAsync plus a list of Rectangle2 regions, returning a boolean
    /// result.
    /// </summary>
    Task<bool> TryApplyUnitsAsync(UnitSet? from, UnitSet? to, ICompositeItem item, IMeasurementSource source, Func<HighlightFeature, IMeasurementSource> sourceSelector, Func<double, Task> progress, IReadOnlyList<Rectangle2> regions);
}
