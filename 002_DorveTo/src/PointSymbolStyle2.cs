/*
 * A serializable point-symbol annotation that stores a location, a symbol shape, size and colour,
 * and two annotation flags, and passes a visitor to the visitor's VisitAsync overload for this
 * type.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

[Serializable]
internal sealed class PointSymbolStyle2 : Annotation2
{
    public Vector32 Location { get; set; }

    public PointSymbolShape Symbol { get; set; }

    public PointSymbolSize SymbolSize { get; set; }

    public Color SymbolColor { get; set; }

    /// <summary>
    /// With Populate handling, Json.NET sets this flag to false when the property is missing from
    /// the JSON being read.
    /// </summary>
    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool ShowNameAnnotation { get; set; }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool ShowElevationAnnotation { get; set; }

    protected override Task Accept(ItemVisitorBase visitor) => visitor.VisitAsync(this);
}
