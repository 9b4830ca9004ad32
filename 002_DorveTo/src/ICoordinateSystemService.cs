/*
 * Coordinate system services: lookups by name, id or code, transformations between compound
 * systems, seven-parameter fitting from point pairs, unit set parsing, and geographic bounds for a
 * list of points. Horizontal and vertical systems are looked up through separate methods.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;

interface ICoordinateSystemService
{
    IMeasurementSession CreateTransformationBetween(CompoundCoordinateSystem source, CompoundCoordinateSystem target);

    bool IsWithinTolerance(CompoundCoordinateSystem source, CompoundCoordinateSystem target, Rectangle2 area, double tolerance);

    HorizontalCoordinateSystem GetHorizontalSystem(IPropertyBag properties);

    HorizontalCoordinateSystem WithParameters(HorizontalCoordinateSystem system, Point2D origin);

    IEnumerable<HorizontalCoordinateSystem> GetRelatedSystems(HorizontalCoordinateSystem system);

    HorizontalCoordinateSystem FindHorizontalSystem(string name);

    VerticalCoordinateSystem FindVerticalSystem(string name);

    HorizontalCoordinateSystem LookupHorizontalSystem(int id);

    /// <summary>
    /// The code is nullable, so a caller may pass a name without a code.
    /// </summary>
    HorizontalCoordinateSystem LookupHorizontalSystem(string name, int? code);

    VerticalCoordinateSystem GetVerticalSystemById(int id);

    HorizontalCoordinateSystem GetHorizontalSystemByCode(int code, bool exactMatch);

    /// <summary>
    /// Each tuple pairs two Vector32 points; the resulting transformation is the one TransformPoint
    /// takes.
    /// </summary>
    SevenParameterTransformation CreateSevenParameterTransformation(IReadOnlyList<Tuple<Vector32, Vector32>> pointPairs);

    Vector32 TransformPoint(Vector32 point, CompoundCoordinateSystem system, SevenParameterTransformation transformation);

    HorizontalCoordinateSystem GetDefaultHorizontalSystem();

    HorizontalCoordinateSystem GetDefaultHorizontalSystemFor(MeasurementSystem measurementSystem);

    /// <summary>
    /// The result is nullable, so callers must handle getting no UnitSet.
    /// </summary>
    UnitSet? ParseUnitSet(string text);

    IEnumerable<HorizontalCoordinateSystem> GetAllHorizontalSystems();

    List<VerticalCoordinateSystem> GetVerticalSystemsFor(HorizontalCoordinateSystem system);

    GeographicBBox ComputeGeographicBounds(IReadOnlyList<Point2D> points, CompoundCoordinateSystem system);
}
