using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A volume measured over a clip polygon against a reference (a surface or a terrain state): the
/// cut/fill map and the stockpile. Its values sit in the property table; the label, the grid labels
/// and the drawn features are held beside them and not stored.
/// </summary>
internal abstract class FillElement : VisibilityItem, HighlightFeature, AnchorSource
{
    private ChildItem label;
    private Dictionary<Point2D, ChildItem> gridLabels;
    private List<IActiveSelectionView> features;
    private bool isSelected;

    protected FillElement(params ItemProperty[] properties) : base(properties)
    {
    }

    public ReadOnlyPointList GetClipPolygon() => (ReadOnlyPointList)GetProperties()[PropertyType.ClipPolygon].Value;

    public void SetClipPolygon(ReadOnlyPointList value) => GetProperties()[PropertyType.ClipPolygon].Value = value;

    public ReadOnlyPointList GetOutline() => GetClipPolygon();

    public bool HasSurface() => GetSurface() != null;

    public Surface2 GetSurface() => (Surface2)GetProperties()[PropertyType.ReferenceTin].Value;

    public int? GetReferenceStateId() => (int?)GetProperties()[PropertyType.ReferenceStateId].Value;

    public void SetReferenceStateId(int? value) => GetProperties()[PropertyType.ReferenceStateId].Value = value;

    /// <summary>
    /// The terrain state the volume is measured against.
    /// </summary>
    public int? GetLayerIndex() => GetReferenceStateId();

    /// <summary>
    /// The measured volumes. An item made without any gets an empty history on first use, kept in
    /// its property table.
    /// </summary>
    public IList<MeasurementRecord2> GetVolumeHistory()
    {
        if (!GetProperties().TryGetValue(PropertyType.VolumeHistory, out ItemProperty property))
        {
            property = new ItemProperty<IList<MeasurementRecord2>>(PropertyType.VolumeHistory, new List<MeasurementRecord2>());
            GetProperties().Add(PropertyType.VolumeHistory, property);
        }
        return (IList<MeasurementRecord2>)property.Value;
    }

    public IReadOnlyList<MeasurementRecord2> GetRecords() => GetVolumeHistory().ToList();

    /// <summary>
    /// The terrain state the item belongs to.
    /// </summary>
    public int GetSelectionKey() => GetHeight();

    /// <summary>
    /// Whether the name annotation is shown.
    /// </summary>
    public bool IsActive() => (bool)GetProperties()[PropertyType.ShowNameAnnotation].Value;

    public void SetShowNameAnnotation(bool value) => GetProperties()[PropertyType.ShowNameAnnotation].Value = value;

    public bool ShowsVolume() => (bool)GetProperties()[PropertyType.ShowVolumeAnnotation].Value;

    public void SetShowVolumeAnnotation(bool value) => GetProperties()[PropertyType.ShowVolumeAnnotation].Value = value;

    public Color? GetFontColor() => (Color?)GetProperties()[PropertyType.AnnotationColor].Value;

    public void SetAnnotationColor(Color? value) => GetProperties()[PropertyType.AnnotationColor].Value = value;

    public TextSize? GetAnnotationSize() => (TextSize?)GetProperties()[PropertyType.AnnotationSize].Value;

    public void SetAnnotationSize(TextSize? value) => GetProperties()[PropertyType.AnnotationSize].Value = value;

    /// <summary>
    /// Bold while any annotation is shown.
    /// </summary>
    public virtual bool IsBold() => ShowsVolume() || IsActive();

    /// <summary>
    /// The volume label; null while none is drawn.
    /// </summary>
    public ChildItem GetLabel() => label;

    public void SetLabel(ChildItem value) => label = value;

    /// <summary>
    /// The spot height labels by position; null until they are made.
    /// </summary>
    public Dictionary<Point2D, ChildItem> GetGridLabels() => gridLabels;

    public void SetGridLabels(Dictionary<Point2D, ChildItem> value) => gridLabels = value;

    public List<IActiveSelectionView> GetFeatures() => features;

    public void SetFeatures(List<IActiveSelectionView> value) => features = value;

    public bool HasFeatures() => features != null;

    public bool GetIsSelected() => isSelected;

    public void SetIsSelected(bool value) => isSelected = value;

    public virtual void Accept(ItemVisitorBase2 visitor) => visitor.Visit((HighlightFeature)this);

    protected abstract void Accept(ItemVisitor3 visitor);

    void AnchorSource.Accept(ItemVisitor3 visitor) => Accept(visitor);
}
