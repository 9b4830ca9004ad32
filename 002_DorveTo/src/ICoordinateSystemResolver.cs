using System;
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal interface ICoordinateSystemResolver
{
    ImportResult Resolve(string definition, Func<string, int?, HorizontalCoordinateSystem> lookup);
}
