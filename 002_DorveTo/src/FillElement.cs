using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Base of the volume items (cut/fill display, stockpile): a volume measured inside a clip polygon
/// against a reference surface or terrain state, with name and volume annotations. Every value sits
/// in the property table; the volume history may be left out, and then reads as empty.
/// </summary>
internal abstract class FillElement : VisibilityItem, HighlightFeature, IStyleOverride, AnchorSource
{
    private static readonly IReadOnlyList<MeasurementRecord2> NoRecords = new List<MeasurementRecord2>();

    protected FillElement(params ItemProperty[] properties) : base(properties)
    {
    }

    public ReadOnlyPointList GetClipPolygon() => (ReadOnlyPointList)GetProperties()[PropertyType.ClipPolygon].Value;

    public void SetClipPolygon(ReadOnlyPointList value) => GetProperties()[PropertyType.ClipPolygon].Value = value;

    public ReadOnlyPointList GetOutline() => GetClipPolygon();

    public Surface2 GetSurface() => (Surface2)GetProperties()[PropertyType.ReferenceTin].Value;

    public bool HasSurface() => GetSurface() != null;

    public int? GetReferenceStateId() => (int?)GetProperties()[PropertyType.ReferenceStateId].Value;

    public void SetReferenceStateId(int? value) => GetProperties()[PropertyType.ReferenceStateId].Value = value;

    /// <summary>
    /// The terrain state compared against: the reference state.
    /// </summary>
    public int? GetLayerIndex() => GetReferenceStateId();

    /// <summary>
    /// The terrain state that the item belongs to.
    /// </summary>
    public int GetSelectionKey() => GetHeight();

    public IReadOnlyList<MeasurementRecord2> GetRecords()
    {
        if (GetProperties().TryGetValue(PropertyType.VolumeHistory, out ItemProperty history) && history.Value != null)
        {
            return new List<MeasurementRecord2>((IList<MeasurementRecord2>)history.Value);
        }

        return NoRecords;
    }

    public bool IsActive() => (bool)GetProperties()[PropertyType.ShowNameAnnotation].Value;

    public void SetShowNameAnnotation(bool value) => GetProperties()[PropertyType.ShowNameAnnotation].Value = value;

    public bool IsConfigured() => (bool)GetProperties()[PropertyType.ShowVolumeAnnotation].Value;

    public void SetShowVolumeAnnotation(bool value) => GetProperties()[PropertyType.ShowVolumeAnnotation].Value = value;

    public bool ShowsVolume() => IsConfigured();

    public Color? GetFontColor() => (Color?)GetProperties()[PropertyType.AnnotationColor].Value;

    public void SetAnnotationColor(Color? value) => GetProperties()[PropertyType.AnnotationColor].Value = value;

    public TextSize? GetAnnotationSize() => (TextSize?)GetProperties()[PropertyType.AnnotationSize].Value;

    public void SetAnnotationSize(TextSize? value) => GetProperties()[PropertyType.AnnotationSize].Value = value;

    /// <summary>
    /// Bold while the name or the volume is annotated.
    /// </summary>
    public virtual bool IsBold() => IsConfigured() || IsActive();

    public virtual void Accept(ItemVisitorBase2 visitor) => visitor.Visit((HighlightFeature)this);

    void AnchorSource.Accept(ItemVisitor3 visitor) => Accept(visitor);

    protected abstract void Accept(ItemVisitor3 visitor);
}
