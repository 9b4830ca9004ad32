/*
 * Gives typed access to drawing settings held in the property map from GetProperties, and keeps
 * four lists of child items that callers fill directly. Each getter casts the stored Value to the
 * property's type, so an entry holding another type fails at the cast. Each setter overwrites the
 * Value in place. GetAllSegments merges two of the lists, and Accept hands the object to a
 * visitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class DrawingPropertySet : VisibilityItem, AccountEvent, IVisibleItem, IPropertyProvider
{
    /// <summary>
    /// All four lists start empty and their getters return these same instances, so changes that
    /// callers make are kept here.
    /// </summary>
    private readonly IList<IPlottedItem> labels;
    private readonly IList<IActiveSelectionView> notes;
    private readonly IList<ChildItem> segments;
    private readonly IList<ChildItem> extras;

    /// <summary>
    /// Called with no arguments, the base constructor receives an empty array.
    /// </summary>
    public DrawingPropertySet(params ItemProperty[] a) : base(a)
    {
        this.segments = new List<ChildItem>();
        this.notes = new List<IActiveSelectionView>();
        this.labels = new List<IPlottedItem>();
        this.extras = new List<ChildItem>();
    }

    public ItemList Polyline3D
    {
        get { return (ItemList) this.GetProperties()[PropertyType.Polyline3D].Value; }
    }

    public void SetPolygon3D(ItemList a)
    {
        this.GetProperties()[PropertyType.Polygon3D].Value = a;
    }

    public Color AnnotationColor
    {
        get { return (Color) this.GetProperties()[PropertyType.AnnotationColor].Value; }
    }

    public void SetAnnotationColor(Color a)
    {
        this.GetProperties()[PropertyType.AnnotationColor].Value = a;
    }

    public TextSize AnnotationSize
    {
        get { return (TextSize) this.GetProperties()[PropertyType.AnnotationSize].Value; }
    }

    public void SetAnnotationSize(TextSize a)
    {
        this.GetProperties()[PropertyType.AnnotationSize].Value = a;
    }

    public Color LineColor
    {
        get { return (Color) this.GetProperties()[PropertyType.LineColor].Value; }
    }

    public void SetLineColor(Color a)
    {
        this.GetProperties()[PropertyType.LineColor].Value = a;
    }

    public SlopeMeasurementStyle SlopeMeasurementStyle
    {
        get { return (SlopeMeasurementStyle) this.GetProperties()[PropertyType.SlopeMeasurementStyle].Value; }
    }

    public void SetSlopeMeasurementStyle(SlopeMeasurementStyle a)
    {
        this.GetProperties()[PropertyType.SlopeMeasurementStyle].Value = a;
    }

    public MeasurementKind MeasurementType
    {
        get { return (MeasurementKind) this.GetProperties()[PropertyType.MeasurementType].Value; }
    }

    public void SetMeasurementType(MeasurementKind a)
    {
        this.GetProperties()[PropertyType.MeasurementType].Value = a;
    }

    public IList<IPlottedItem> GetLabels()
    {
        return this.labels;
    }

    public IList<IActiveSelectionView> GetNotes()
    {
        return this.notes;
    }

    public IList<ChildItem> GetSegments()
    {
        return this.segments;
    }

    public IList<ChildItem> GetExtras()
    {
        return this.extras;
    }

    /// <summary>
    /// Builds a new list with the segments first and then the extras. With two segments and one
    /// extra it has three items, and adding to it changes neither stored list.
    /// </summary>
    public IList<ChildItem> GetAllSegments()
    {
        IList<ChildItem> i = this.GetSegments();
        return i.Concat(this.GetExtras()).ToList();
    }

    /// <summary>
    /// Reports the AccountEvent interface rather than this concrete class as the value type.
    /// </summary>
    public override Type GetValueType()
    {
        return typeof(AccountEvent);
    }

    /// <summary>
    /// Passing this selects the Visit overload that matches this class's static type at compile
    /// time.
    /// </summary>
    protected override void Accept(ItemVisitor2 a)
    {
        a.Visit(this);
    }
}
