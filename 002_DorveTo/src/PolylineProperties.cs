using System;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Line style item whose values all live in the base property table; every getter casts, so a
/// missing or wrongly typed entry throws.
/// </summary>
internal sealed class PolylineProperties : VisibilityItem, IStyledItem, IVisibleItem, IPropertyProvider, IStyleOverride
{
    private IActiveSelectionView _owner;
    private ChildItem _parent;
    public PolylineProperties(params ItemProperty[] itemProperties) : base(itemProperties)
    {
        // Starts with no owner, so GetOwner returns null until SetOwner is called.
        SetOwner(null);
    }
    public ItemList GetStyle()
    {
        return (ItemList)GetProperties()[PropertyType.Polyline3D].Value;
    }
    public void SetPolyline3D(ItemList value)
    {
        GetProperties()[PropertyType.Polyline3D].Value = value;
    }
    public LineThickness Width
    {
        get => (LineThickness)GetProperties()[PropertyType.LineThickness].Value;
        set
        {
            GetProperties()[PropertyType.LineThickness].Value = value;
        }
    }
    public Color GetColor()
    {
        return (Color)GetProperties()[PropertyType.LineColor].Value;
    }
    public void SetLineColor(Color value)
    {
        GetProperties()[PropertyType.LineColor].Value = value;
    }
    public bool IsActive()
    {
        return (bool)GetProperties()[PropertyType.ShowNameAnnotation].Value;
    }
    public void SetShowNameAnnotation(bool value)
    {
        GetProperties()[PropertyType.ShowNameAnnotation].Value = value;
    }
    public Color? GetFontColor()
    {
        return (Color?)GetProperties()[PropertyType.AnnotationColor].Value;
    }
    public void SetAnnotationColor(Color? value)
    {
        GetProperties()[PropertyType.AnnotationColor].Value = value;
    }
    public TextSize? GetAnnotationSize()
    {
        return (TextSize?)GetProperties()[PropertyType.AnnotationSize].Value;
    }
    public void SetAnnotationSize(TextSize? value)
    {
        GetProperties()[PropertyType.AnnotationSize].Value = value;
    }
    /// <summary>
    /// Bold follows the ShowNameAnnotation flag, so changing that flag changes both.
    /// </summary>
    public bool IsBold()
    {
        return this.IsActive();
    }
    public IActiveSelectionView GetOwner()
    {
        return this._owner;
    }
    public void SetOwner(IActiveSelectionView value)
    {
        this._owner = value;
    }
    public ChildItem GetParent()
    {
        return this._parent;
    }
    public void SetParent(ChildItem value)
    {
        this._parent = value;
    }
    /// <summary>
    /// Reports IStyledItem as its value type, so consumers treat it through that interface rather
    /// than its concrete type.
    /// </summary>
    public override Type GetValueType()
    {
        return typeof(IStyledItem);
    }
    void IStyleOverride.Accept(ItemVisitorBase2 visitor)
    {
        visitor.Visit(this);
    }
    protected override void Accept(ItemVisitor2 visitor)
    {
        visitor.Visit(this);
    }
}
