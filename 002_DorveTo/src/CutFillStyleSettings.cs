/*
 * Two document item types: a cut/fill display style whose settings all live in the inherited
 * property collection keyed by PropertyType, and a serializable slope measurement annotation that
 * keeps its settings in plain fields. The style's getters unbox the stored object with a direct
 * cast, so each property must hold exactly the type its getter expects. Its visitor entry points
 * and its value type all present it as an ICompositeItem. The annotation hands its processing to
 * the operation passed in.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Reads and writes go straight through GetProperties(). A value boxed as another type, such as an
/// int stored under MinCutDifference, makes the double cast throw InvalidCastException.
/// </summary>
internal sealed class CutFillStyleSettings : FillElement, ICompositeItem, HighlightFeature, IVisibleItem, IPropertyProvider, IStyleOverride, AnchorSource, ILabelSource, IDocumentPart
{
    public CutFillStyleSettings(params ItemProperty[] properties) : base(properties)
    {
    }

    public int GetReadOrder() => (int)GetProperties()[PropertyType.ReadOrder].Value;

    public void SetReadOrder(int value) => GetProperties()[PropertyType.ReadOrder].Value = value;

    public float GetImageTransparency() => (float)GetProperties()[PropertyType.ImageTransparency].Value;

    public void SetImageTransparency(float value) => GetProperties()[PropertyType.ImageTransparency].Value = value;

    /// <summary>
    /// Reads the value stored under ImageTransparency.
    /// </summary>
    public double GetTransparency() => GetImageTransparency();

    public Color GetMinCutColor() => (Color)GetProperties()[PropertyType.MinCutColor].Value;

    public void SetMinCutColor(Color value) => GetProperties()[PropertyType.MinCutColor].Value = value;

    public Color GetMaxCutColor() => (Color)GetProperties()[PropertyType.MaxCutColor].Value;

    public void SetMaxCutColor(Color value) => GetProperties()[PropertyType.MaxCutColor].Value = value;

    /// <summary>
    /// Setters store the value as given; nothing here checks the min and max differences or colors
    /// against each other.
    /// </summary>
    public double GetMinCutDifference() => (double)GetProperties()[PropertyType.MinCutDifference].Value;

    public void SetMinCutDifference(double value) => GetProperties()[PropertyType.MinCutDifference].Value = value;

    public double GetMaxCutDifference() => (double)GetProperties()[PropertyType.MaxCutDifference].Value;

    public void SetMaxCutDifference(double value) => GetProperties()[PropertyType.MaxCutDifference].Value = value;

    public Color GetMinFillColor() => (Color)GetProperties()[PropertyType.MinFillColor].Value;

    public void SetMinFillColor(Color value) => GetProperties()[PropertyType.MinFillColor].Value = value;

    public Color GetMaxFillColor() => (Color)GetProperties()[PropertyType.MaxFillColor].Value;

    public void SetMaxFillColor(Color value) => GetProperties()[PropertyType.MaxFillColor].Value = value;

    public double GetMinFillDifference() => (double)GetProperties()[PropertyType.MinFillDifference].Value;

    public void SetMinFillDifference(double value) => GetProperties()[PropertyType.MinFillDifference].Value = value;

    public double GetMaxFillDifference() => (double)GetProperties()[PropertyType.MaxFillDifference].Value;

    public void SetMaxFillDifference(double value) => GetProperties()[PropertyType.MaxFillDifference].Value = value;

    public bool GetShowSpotHeightAnnotations() => (bool)GetProperties()[PropertyType.ShowSpotHeightAnnotations].Value;

    public void SetShowSpotHeightAnnotations(bool value) => GetProperties()[PropertyType.ShowSpotHeightAnnotations].Value = value;

    /// <summary>
    /// Reads the value stored under ShowSpotHeightAnnotations.
    /// </summary>
    public bool ShowsSpotHeightAnnotations() => GetShowSpotHeightAnnotations();

    public double GetSpotHeightSpacing() => (double)GetProperties()[PropertyType.SpotHeightSpacing].Value;

    public void SetSpotHeightSpacing(double value) => GetProperties()[PropertyType.SpotHeightSpacing].Value = value;

    /// <summary>
    /// Evaluated left to right with short-circuiting: when ShowsVolume() is true, neither
    /// IsActive() nor the ShowSpotHeightAnnotations cast runs.
    /// </summary>
    public override bool IsBold() => ShowsVolume() || IsActive() || GetShowSpotHeightAnnotations();

    /// <summary>
    /// All three visitor entry points take this item as a cut/fill map.
    /// </summary>
    protected override void Accept(ItemVisitor3 visitor)
    {
        visitor.VisitComposite(this);
    }

    /// <summary>
    /// Reports ICompositeItem rather than this class, which matches how every visitor entry point
    /// here dispatches the item.
    /// </summary>
    public override Type GetValueType()
    {
        return typeof(ICompositeItem);
    }

    /// <summary>
    /// Explicit implementation, so this overload is reached only through an ILabelSource reference.
    /// </summary>
    void ILabelSource.Accept(NodeVisitor visitor)
    {
        visitor.Visit((ICompositeItem)this);
    }

    protected override void Accept(ItemVisitor2 visitor)
    {
        visitor.Visit((ICompositeItem)this);
    }
}

/// <summary>
/// The nullable colors and text size use null to mean no explicit value. When JSON is read, a
/// missing property is set to its DefaultValue.
/// </summary>
[Serializable]
internal sealed class SlopeMeasurementAnnotation : TerrainLayerBase
{
    private ItemList _polyline;
    private MeasurementKind _measurementType;
    private Color? _lineColor;
    private SlopeMeasurementStyle _slopeMeasurementStyle;
    private Color? _textColor;
    private TextSize? _textSize;

    public ItemList Polyline
    {
        get => _polyline;
        set => _polyline = value;
    }

    public MeasurementKind MeasurementType
    {
        get => _measurementType;
        set => _measurementType = value;
    }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Color? LineColor
    {
        get => _lineColor;
        set => _lineColor = value;
    }

    /// <summary>
    /// With Populate, JSON that lacks this property yields RatioAndSlope instead of the enum's zero
    /// value.
    /// </summary>
    [DefaultValue(SlopeMeasurementStyle.RatioAndSlope)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public SlopeMeasurementStyle SlopeMeasurementStyle
    {
        get => _slopeMeasurementStyle;
        set => _slopeMeasurementStyle = value;
    }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Color? TextColor
    {
        get => _textColor;
        set => _textColor = value;
    }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public TextSize? TextSize
    {
        get => _textSize;
        set => _textSize = value;
    }

    /// <summary>
    /// Passes this annotation to the operation and returns that task unchanged; no other work
    /// happens here.
    /// </summary>
    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        return operation.RunMklOperation(this);
    }
}
