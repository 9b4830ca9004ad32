using System;
using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// Reads the items of a shapefile.
/// </summary>
internal abstract class FileLoaderBase : ICoordinateSystemResolver
{
    public abstract ImportResult Import(string path, Func<string, int?, HorizontalCoordinateSystem> lookup);
}
