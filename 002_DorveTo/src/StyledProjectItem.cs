using System;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Polygon item whose line and label settings live in its property table, keyed by property type.
/// </summary>
internal sealed class StyledProjectItem : VisibilityItem, IStrokeStyleProvider, IVisibleItem, IPropertyProvider, IStyleOverride
{
    private IActiveSelectionView _owner;
    private ChildItem _style;

    public StyledProjectItem(params ItemProperty[] properties) : base(properties)
    {
        SetOwner(null);
    }

    /// <summary>
    /// Each accessor casts the stored value, so every property must hold a value of the matching
    /// type or the cast throws.
    /// </summary>
    public ItemSequence GetStrokeStyle() => (ItemSequence)GetProperties()[PropertyType.Polygon3D].Value;
    public void SetPolygon3D(ItemSequence value) => GetProperties()[PropertyType.Polygon3D].Value = value;

    public LineThickness Width { get => (LineThickness)GetProperties()[PropertyType.LineThickness].Value; set => GetProperties()[PropertyType.LineThickness].Value = value; }

    public Color GetStrokeColor() => (Color)GetProperties()[PropertyType.LineColor].Value;
    public void SetLineColor(Color value) => GetProperties()[PropertyType.LineColor].Value = value;

    public bool IsActive() => (bool)GetProperties()[PropertyType.ShowNameAnnotation].Value;
    public void SetShowNameAnnotation(bool value) => GetProperties()[PropertyType.ShowNameAnnotation].Value = value;

    public Color? GetFontColor() => (Color?)GetProperties()[PropertyType.AnnotationColor].Value;
    public void SetAnnotationColor(Color? value) => GetProperties()[PropertyType.AnnotationColor].Value = value;

    public TextSize? GetAnnotationSize() => (TextSize?)GetProperties()[PropertyType.AnnotationSize].Value;
    public void SetAnnotationSize(TextSize? value) => GetProperties()[PropertyType.AnnotationSize].Value = value;

    public bool IsStrokeEnabled() => (bool)GetProperties()[PropertyType.ShowAreaAnnotation].Value;
    public void SetShowAreaAnnotation(bool value) => GetProperties()[PropertyType.ShowAreaAnnotation].Value = value;

    /// <summary>
    /// True when either the name annotation or the area annotation is turned on.
    /// </summary>
    public bool IsBold() => IsActive() || IsStrokeEnabled();

    public IActiveSelectionView GetOwner() => _owner;
    public void SetOwner(IActiveSelectionView owner) => _owner = owner;

    public ChildItem GetStyle() => _style;
    public void SetStyle(ChildItem style) => _style = style;

    /// <summary>
    /// Reports itself as a stroke style provider, and both visitor entry points dispatch on that
    /// interface.
    /// </summary>
    public override Type GetValueType() => typeof(IStrokeStyleProvider);

    void IStyleOverride.Accept(ItemVisitorBase2 visitor)
    {
        visitor.Visit((IStrokeStyleProvider)this);
    }

    protected override void Accept(ItemVisitor2 visitor)
    {
        visitor.Visit((IStrokeStyleProvider)this);
    }
}
