/*
 * Creates either one point element or a point collection from positions, with a name, an optional
 * layer index and an order.
 */
using System.Collections.Generic;

internal interface IEntityFactory
{
    PointElement CreatePoint(Vector32 position, string name, int? layerIndex, int order);
    IPointSymbol CreateCollection(IReadOnlyCollection<Vector32> positions, string name, int? layerIndex, int order);
}
