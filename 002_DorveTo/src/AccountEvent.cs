using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A slope measurement drawn along a 3D polyline, with its line and annotation style.
/// </summary>
internal interface AccountEvent : IVisibleItem, IPropertyProvider
{
    ItemList Polyline3D { get; }

    Color AnnotationColor { get; }

    TextSize AnnotationSize { get; }

    Color LineColor { get; }

    SlopeMeasurementStyle SlopeMeasurementStyle { get; }

    MeasurementKind MeasurementType { get; }
}
