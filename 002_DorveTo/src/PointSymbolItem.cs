using System;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A point symbol whose values all live in the base property store, read and written by property
/// type.
/// </summary>
internal sealed class PointSymbolItem : VisibilityItem, PointElement, IVisibleItem, IPropertyProvider, IStyleOverride
{
    private IPlottedItem _context;
    private ChildItem _scope;

    public PointSymbolItem(
        params ItemProperty[] oneToBindThemAll) : base(oneToBindThemAll)
    {
        // Starts with no context; the scope also stays unset until it is assigned.
        SetContext(null);
    }

    public Vector32 GetLocation()
    {
        // Each getter casts the stored value, so the store must hold a value of the matching type
        // under each key or the cast throws.
        return (Vector32) GetProperties()[PropertyType.Location].Value;
    }

    public void SetLocation(Vector32 value)
    {
        GetProperties()[PropertyType.Location].Value = value;
    }

    public PointSymbolShape GetSymbolShape()
    {
        return (PointSymbolShape) GetProperties()[PropertyType.SymbolShape].Value;
    }

    public void SetSymbolShape(PointSymbolShape value)
    {
        GetProperties()[PropertyType.SymbolShape].Value = value;
    }

    public PointSymbolSize GetSymbolSize()
    {
        return (PointSymbolSize) GetProperties()[PropertyType.SymbolSize].Value;
    }

    public void SetSymbolSize(PointSymbolSize value)
    {
        GetProperties()[PropertyType.SymbolSize].Value = value;
    }

    public Color GetSymbolColor()
    {
        return (Color) GetProperties()[PropertyType.SymbolColor].Value;
    }

    public void SetSymbolColor(Color value)
    {
        GetProperties()[PropertyType.SymbolColor].Value = value;
    }

    /// <summary>
    /// This reads the name-annotation flag, despite the method's name.
    /// </summary>
    public bool IsActive()
    {
        return (bool) GetProperties()[PropertyType.ShowNameAnnotation].Value;
    }

    public void SetShowNameAnnotation(bool value)
    {
        GetProperties()[PropertyType.ShowNameAnnotation].Value = value;
    }

    public bool GetShowElevationAnnotation()
    {
        return (bool) GetProperties()[PropertyType.ShowElevationAnnotation].Value;
    }

    public void SetShowElevationAnnotation(bool value)
    {
        GetProperties()[PropertyType.ShowElevationAnnotation].Value = value;
    }

    public bool GetShowXyAnnotation()
    {
        return (bool) GetProperties()[PropertyType.ShowXyAnnotation].Value;
    }

    public void SetShowXyAnnotation(bool value)
    {
        GetProperties()[PropertyType.ShowXyAnnotation].Value = value;
    }
    
    /// <summary>
    /// Annotation colour and size are nullable, so a null can be stored and read back.
    /// </summary>
    public Color? GetFontColor()
    {
        return (Color?) GetProperties()[PropertyType.AnnotationColor].Value;
    }

    public void SetAnnotationColor(Color? value)
    {
        GetProperties()[PropertyType.AnnotationColor].Value = value;
    }
    
    public TextSize? GetAnnotationSize()
    {
        return (TextSize?) GetProperties()[PropertyType.AnnotationSize].Value;
    }

    public void SetAnnotationSize(TextSize? value)
    {
        GetProperties()[PropertyType.AnnotationSize].Value = value;
    }

    /// <summary>
    /// True when at least one of the name, elevation or XY annotations is turned on; all three off
    /// gives false.
    /// </summary>
    public bool IsBold() => this.IsActive()
                            || this.GetShowElevationAnnotation()
                            || this.GetShowXyAnnotation();

    public IPlottedItem GetContext()
    {
        return _context;
    }

    public void SetContext(IPlottedItem context)
    {
        _context = context;
    }

    public ChildItem GetScope()
    {
        return _scope;
    }

    public void SetScope(ChildItem scope)
    {
        _scope = scope;
    }

    /// <summary>
    /// Reports the point interface rather than this concrete class as its value type.
    /// </summary>
    public override Type GetValueType()
    {
        return typeof(PointElement);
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
