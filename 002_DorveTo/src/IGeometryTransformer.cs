/*
 * Turns a point into an item sequence for given units and source, and shifts point lists or item
 * sequences by dx and dy.
 */
using DorveTo.Core.Common.Domain.MeasurementSystem;

internal interface IGeometryTransformer
{
	ItemSequence Transform(Point2D point, UnitSet unitSet, IMeasurementSource source);

	ReadOnlyPointList Offset(ReadOnlyPointList points, double dx, double dy);

	ItemSequence Offset(ItemSequence items, double dx, double dy);
}
