/*
 * Imports a definition string into an ImportResult, using a lookup from a name and an optional
 * integer to a horizontal system.
 */
using System;
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal interface ICoordinateSystemResolver
{
    ImportResult Import(string definition, Func<string, int?, HorizontalCoordinateSystem> lookup);
}
