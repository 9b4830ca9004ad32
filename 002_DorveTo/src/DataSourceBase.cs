using System;
using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// Reads the items of a vector file through OGR when the drawing reader finds none.
/// </summary>
internal abstract class DataSourceBase : ICoordinateSystemResolver
{
    public abstract ImportResult Import(string path, Func<string, int?, HorizontalCoordinateSystem> lookup);
}
