using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A single survey point drawn as a symbol, with its name, elevation and XY annotations.
/// </summary>
internal interface PointElement : IVisibleItem, IPropertyProvider, IStyleOverride
{
    Vector32 GetLocation();

    PointSymbolShape GetSymbolShape();

    PointSymbolSize GetSymbolSize();

    Color GetSymbolColor();

    bool GetShowElevationAnnotation();

    bool GetShowXyAnnotation();
}
