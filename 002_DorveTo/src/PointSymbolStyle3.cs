/*
 * Serializable settings for one point symbol on a terrain layer: where it sits, its shape, size
 * and color, and which annotations to show. Processing hands the instance to a project operation
 * visitor, which receives it through RunLkaOperation.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

[Serializable]
internal sealed class PointSymbolStyle3 : TerrainLayerBase
{
    public Vector32 Location { get; set; }

    public PointSymbolShape Symbol { get; set; }

    public PointSymbolSize SymbolSize { get; set; }

    public Color SymbolColor { get; set; }

    public bool ShowNameAnnotation { get; set; }

    public bool ShowElevationAnnotation { get; set; }

    /// <summary>
    /// With Populate, Json.NET assigns the DefaultValue when the property is absent from the input,
    /// so such JSON reads as false here and as null for the two properties below.
    /// </summary>
    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool ShowXyAnnotation { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Color? TextColor { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public TextSize? TextSize { get; set; }

    /// <summary>
    /// Double dispatch: the visitor's overload for this type does the actual work, and its task is
    /// returned unchanged.
    /// </summary>
    protected override Task ProcessAsync(ProjectOperationBase visitor) => visitor.RunLkaOperation(this);
}
