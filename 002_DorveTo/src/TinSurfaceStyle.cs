/*
 * Holds display settings for a TIN surface: the surface, TIN line colour and thickness, show
 * flags, contour interval and colour, and name annotation with its colour and size. Each setting
 * lives in the property collection passed to the base constructor and is read and written through
 * the Value of its PropertyType entry. Next to that, plain fields hold runtime state that is not
 * part of the collection: the TIN and contour feature collections, the child surface item, and
 * visible and locked flags, each with a get/set pair. Visitors reach it through two Accept
 * overloads, one for each visitor type.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class TinSurfaceStyle : VisibilityItem, IMarkerStyle, IVisibleItem, IPropertyProvider, IStyleOverride
{
    /// <summary>
    /// The properties below read from the collection built from these arguments. Unboxing to bool
    /// or double needs a boxed value of exactly that type, while the nullable AnnotationColor and
    /// AnnotationSize also accept a null Value.
    /// </summary>
    public TinSurfaceStyle(params ItemProperty[] properties) : base(properties)
    {
    }

    /// <summary>
    /// These fields are separate from the property collection, so anything that works only through
    /// that collection does not see them.
    /// </summary>
    private ICollection<IActiveSelectionView> tinFeatures;
    private ChildItem tinSurface;
    private ICollection<IActiveSelectionView> contourFeatures;
    private bool visible;
    private bool locked;

    public Surface2 Tin
    {
        get => (Surface2)GetProperties()[PropertyType.Tin].Value;
        set => GetProperties()[PropertyType.Tin].Value = value;
    }

    public Color TinLineColor
    {
        get => (Color)GetProperties()[PropertyType.TinLineColor].Value;
        set => GetProperties()[PropertyType.TinLineColor].Value = value;
    }

    public LineThickness TinLineThickness
    {
        get => (LineThickness)GetProperties()[PropertyType.TinLineThickness].Value;
        set => GetProperties()[PropertyType.TinLineThickness].Value = value;
    }

    public bool ShowSurfaceTin
    {
        get => (bool)GetProperties()[PropertyType.ShowSurfaceTin].Value;
        set => GetProperties()[PropertyType.ShowSurfaceTin].Value = value;
    }

    public bool ShowSurfaceContours
    {
        get => (bool)GetProperties()[PropertyType.ShowSurfaceContours].Value;
        set => GetProperties()[PropertyType.ShowSurfaceContours].Value = value;
    }

    public double ContourInterval
    {
        get => (double)GetProperties()[PropertyType.ContourInterval].Value;
        set => GetProperties()[PropertyType.ContourInterval].Value = value;
    }

    public Color ContourLineColor
    {
        get => (Color)GetProperties()[PropertyType.ContourLineColor].Value;
        set => GetProperties()[PropertyType.ContourLineColor].Value = value;
    }

    public bool ShowNameAnnotation
    {
        get => (bool)GetProperties()[PropertyType.ShowNameAnnotation].Value;
        set => GetProperties()[PropertyType.ShowNameAnnotation].Value = value;
    }

    public Color? AnnotationColor
    {
        get => (Color?)GetProperties()[PropertyType.AnnotationColor].Value;
        set => GetProperties()[PropertyType.AnnotationColor].Value = value;
    }

    public TextSize? AnnotationSize
    {
        get => (TextSize?)GetProperties()[PropertyType.AnnotationSize].Value;
        set => GetProperties()[PropertyType.AnnotationSize].Value = value;
    }

    /// <summary>
    /// The IMarkerStyle-style queries map onto the annotation properties, and IsBold returns the
    /// same flag as IsActive, so bold text follows ShowNameAnnotation.
    /// </summary>
    public bool IsActive() => ShowNameAnnotation;

    public Color? GetFontColor() => AnnotationColor;

    public TextSize? GetAnnotationSize() => AnnotationSize;

    public bool IsBold() => IsActive();

    public ICollection<IActiveSelectionView> GetTinFeatures() => tinFeatures;

    public void SetTinFeatures(ICollection<IActiveSelectionView> features) => tinFeatures = features;

    public ChildItem GetTinSurface() => tinSurface;

    public void SetTinSurface(ChildItem surface) => tinSurface = surface;

    public ICollection<IActiveSelectionView> GetContourFeatures() => contourFeatures;

    public void SetContourFeatures(ICollection<IActiveSelectionView> features) => contourFeatures = features;

    public bool GetVisible() => visible;

    public void SetVisible(bool value) => visible = value;

    public bool GetLocked() => locked;

    public void SetLocked(bool value) => locked = value;

    /// <summary>
    /// Reports the marker-style interface rather than the concrete class as the value type.
    /// </summary>
    public override Type GetValueType() => typeof(IMarkerStyle);

    /// <summary>
    /// Explicit implementation, so it can only be called through an IStyleOverride reference.
    /// </summary>
    void IStyleOverride.Accept(ItemVisitorBase2 visitor) => visitor.Visit(this);

    protected override void Accept(ItemVisitor2 visitor) => visitor.Visit(this);
}
