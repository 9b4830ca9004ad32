/*
 * Holds the display settings of a triangulated surface annotation, including mesh, line and
 * contour colours, visibility flags, volume changes and label text options, and passes itself to
 * visitors through Accept. Json.NET attributes decide which values are skipped on write and which
 * are filled with defaults when missing on read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

[Serializable]
internal sealed class TinStyle : Annotation2
{
    private Color _lineColor;
    private List<VolumeChange> _volumes = new List<VolumeChange>();
    private bool _showNameAnnotation;
    private bool _showVolumeAnnotation;
    private Color? _textColor;
    private TextSize _textSize;

    /// <summary>
    /// The constructor sets nothing, and DefaultValue attributes do not assign values, so a new
    /// instance starts with ShowTin false and ContourInterval 0 until deserialization populates
    /// them.
    /// </summary>
    public TinStyle()
    { }

    /// <summary>
    /// Ignore makes Json.NET skip writing LineColor whenever it equals the default Color value.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public Color LineColor
    {
        get { return _lineColor; }
        set { _lineColor = value; }
    }

    public IndexedMesh TinGeometry { get; set; }

    /// <summary>
    /// Populate without a DefaultValue attribute fills a missing TinLineColor with the default
    /// Color when reading.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Color TinLineColor { get; set; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Color ContourLineColor { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool ShowTin { get; set; }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool ShowContours { get; set; }

    [DefaultValue(1)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public double ContourInterval { get; set; }

    [DefaultValue(LineThickness.Normal)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public LineThickness TinLineThickness { get; set; }

    /// <summary>
    /// Starts as an empty list so reads work before any assignment; the setter replaces the list
    /// reference itself.
    /// </summary>
    public List<VolumeChange> Volumes
    {
        get { return _volumes; }
        set { _volumes = value; }
    }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool ShowNameAnnotation
    {
        get { return _showNameAnnotation; }
        set { _showNameAnnotation = value; }
    }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool ShowVolumeAnnotation
    {
        get { return _showVolumeAnnotation; }
        set { _showVolumeAnnotation = value; }
    }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Color? TextColor
    {
        get { return _textColor; }
        set { _textColor = value; }
    }

    [DefaultValue(TextSize.Normal)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public TextSize TextSize
    {
        get { return _textSize; }
        set { _textSize = value; }
    }

    /// <summary>
    /// Passes this instance to the visitor and returns the visitor's task unchanged.
    /// </summary>
    protected override Task Accept(ItemVisitorBase visitor)
    {
        return visitor.VisitAsync(this);
    }
}
