using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A group of points drawn with one symbol and one set of annotations. Its values live in the base
/// property store; the multipoint map keys each point to its drawn marker (primary) and label
/// (secondary).
/// </summary>
internal sealed class BorderElement : VisibilityItem, IPointSymbol
{
    public BorderElement(params ItemProperty[] properties) : base(properties)
    {
    }

    public IDictionary<Vector32, ValuePair> GetMultipoints() =>
        (IDictionary<Vector32, ValuePair>)GetProperties()[PropertyType.Multipoints].Value;

    public IReadOnlyCollection<Vector32> GetLayers() => GetMultipoints().Keys.ToList();

    /// <summary>
    /// The drawn markers of the points that have one.
    /// </summary>
    public IReadOnlyCollection<IPlottedItem> GetFeatures() =>
        GetMultipoints().Values.Select(pair => pair.GetPrimaryValue()).OfType<IPlottedItem>().ToList();

    public PointSymbolShape GetShape() => (PointSymbolShape)GetProperties()[PropertyType.SymbolShape].Value;

    public void SetSymbolShape(PointSymbolShape value) => GetProperties()[PropertyType.SymbolShape].Value = value;

    public PointSymbolSize GetSize() => (PointSymbolSize)GetProperties()[PropertyType.SymbolSize].Value;

    public void SetSymbolSize(PointSymbolSize value) => GetProperties()[PropertyType.SymbolSize].Value = value;

    public Color GetColor() => (Color)GetProperties()[PropertyType.SymbolColor].Value;

    public void SetSymbolColor(Color value) => GetProperties()[PropertyType.SymbolColor].Value = value;

    /// <summary>
    /// The name-annotation flag.
    /// </summary>
    public bool IsActive() => (bool)GetProperties()[PropertyType.ShowNameAnnotation].Value;

    public void SetShowNameAnnotation(bool value) => GetProperties()[PropertyType.ShowNameAnnotation].Value = value;

    /// <summary>
    /// The elevation-annotation flag.
    /// </summary>
    public bool IsFilled() => (bool)GetProperties()[PropertyType.ShowElevationAnnotation].Value;

    public void SetShowElevationAnnotation(bool value) => GetProperties()[PropertyType.ShowElevationAnnotation].Value = value;

    /// <summary>
    /// The XY-annotation flag.
    /// </summary>
    public bool IsOutlined() => (bool)GetProperties()[PropertyType.ShowXyAnnotation].Value;

    public void SetShowXyAnnotation(bool value) => GetProperties()[PropertyType.ShowXyAnnotation].Value = value;

    public Color? GetFontColor() => (Color?)GetProperties()[PropertyType.AnnotationColor].Value;

    public void SetAnnotationColor(Color? value) => GetProperties()[PropertyType.AnnotationColor].Value = value;

    public TextSize? GetAnnotationSize() => (TextSize?)GetProperties()[PropertyType.AnnotationSize].Value;

    public void SetAnnotationSize(TextSize? value) => GetProperties()[PropertyType.AnnotationSize].Value = value;

    /// <summary>
    /// True when any of the name, elevation or XY annotations is on.
    /// </summary>
    public bool IsBold() => IsActive() || IsFilled() || IsOutlined();

    public override Type GetValueType() => typeof(IPointSymbol);

    public void Accept(ItemVisitorBase2 visitor) => visitor.Visit((IPointSymbol)this);

    protected override void Accept(ItemVisitor2 visitor) => visitor.Visit((IPointSymbol)this);
}
