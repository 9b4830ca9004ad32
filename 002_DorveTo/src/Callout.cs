using System;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Domain.Property;

/// <summary>
/// A callout drawn along a profile line
/// </summary>
internal sealed class Callout : VisibilityItem, IStyledLayer, IVisibleItem, IPropertyProvider, IStyleOverride
{
    /// <summary>
    /// Backs both GetStore and the explicit IStyledLayer.GetLayerStyle, so the two always return
    /// the same element.
    /// </summary>
    private IVisibleElement store;
    private ChildItem styleSet;

    public Callout(params ItemProperty[] properties) : base(properties)
    {
    }

    #region Properties
    /// <summary>
    /// Gets the profile line which the callout is relative to
    /// </summary>
    public ReadOnlyFrameList GetLayerKind()
    {
        // All styling values live in the property bag keyed by PropertyType. Each cast throws if
        // the stored value has a different type.
        return (ReadOnlyFrameList)GetProperties()[PropertyType.ProfileLine].Value;
    }

    /// <summary>
    /// Sets the profile line which the callout is relative to
    /// </summary>
    public void SetProfileLine(ReadOnlyFrameList profileLine)
    {
        GetProperties()[PropertyType.ProfileLine].Value = profileLine;
    }

    /// <summary>
    /// Gets the color used to draw the line
    /// </summary>
    public Color GetLayerColor()
    {
        // Unboxing to a non-nullable Color throws if the stored value is null. The same applies to
        // the bool flag below.
        return (Color)GetProperties()[PropertyType.LineColor].Value;
    }

    /// <summary>
    /// Sets the color used to draw the line
    /// </summary>
    public void SetLineColor(Color color)
    {
        GetProperties()[PropertyType.LineColor].Value = color;
    }

    /// <summary>
    /// Gets a value indicating whether the name annotation is displayed
    /// </summary>
    public bool IsActive()
    {
        return (bool)GetProperties()[PropertyType.ShowNameAnnotation].Value;
    }

    /// <summary>
    /// Sets a value indicating whether the name annotation is displayed
    /// </summary>
    public void SetShowNameAnnotation(bool show)
    {
        GetProperties()[PropertyType.ShowNameAnnotation].Value = show;
    }

    /// <summary>
    /// Gets the color of the annotation text
    /// </summary>
    public Color? GetFontColor()
    {
        // The nullable casts accept a stored null and return it unchanged.
        return (Color?)GetProperties()[PropertyType.AnnotationColor].Value;
    }

    /// <summary>
    /// Sets the color of the annotation text
    /// </summary>
    public void SetAnnotationColor(Color? color)
    {
        GetProperties()[PropertyType.AnnotationColor].Value = color;
    }

    /// <summary>
    /// Gets the size of the annotation
    /// </summary>
    public TextSize? GetAnnotationSize()
    {
        return (TextSize?)GetProperties()[PropertyType.AnnotationSize].Value;
    }

    /// <summary>
    /// Sets the size of the annotation
    /// </summary>
    public void SetAnnotationSize(TextSize? size)
    {
        GetProperties()[PropertyType.AnnotationSize].Value = size;
    }

    /// <summary>
    /// Reports the same flag as the name-annotation setting.
    /// </summary>
    public bool IsBold()
    {
        return IsActive();
    }

    IVisibleElement IStyledLayer.GetLayerStyle()
    {
        return GetStore();
    }

    public IVisibleElement GetStore()
    {
        return store;
    }

    public void SetStore(IVisibleElement value)
    {
        store = value;
    }

    public ChildItem GetStyleSet()
    {
        return styleSet;
    }

    public void SetStyleSet(ChildItem value)
    {
        styleSet = value;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Reports the interface type rather than the concrete Callout type.
    /// </summary>
    public override Type GetValueType()
    {
        return typeof(IStyledLayer);
    }

    /// <summary>
    /// Serves the ItemVisitor2 hierarchy. Accept below serves ItemVisitorBase2, so both hierarchies
    /// reach Visit(Callout).
    /// </summary>
    protected override void Accept(ItemVisitor2 visitor)
    {
        visitor.Visit(this);
    }

    public void Accept(ItemVisitorBase2 visitor)
    {
        visitor.Visit(this);
    }
    #endregion
}
