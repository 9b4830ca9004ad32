/*
 * A point symbol that is a visible item, a property provider and a style override. It exposes
 * Vector32 positions through GetLayers, its plotted features, shape, size and color, and whether
 * it is filled or outlined.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal interface IPointSymbol : IVisibleItem, IPropertyProvider, IStyleOverride
{
    IReadOnlyCollection<Vector32> GetLayers();
    IReadOnlyCollection<IPlottedItem> GetFeatures();
    PointSymbolShape GetShape();
    PointSymbolSize GetSize();
    Color GetColor();
    bool IsFilled();
    bool IsOutlined();
}
