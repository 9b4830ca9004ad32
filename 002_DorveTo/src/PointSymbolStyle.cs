/*
 * Describes a serializable terrain layer that draws a list of points as symbols of a chosen shape,
 * size and colour, with switches for name, elevation and XY annotations; ProcessAsync hands the
 * layer to an operation object through RunFuvOperation and returns that task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

[SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
[Serializable]
internal sealed class PointSymbolStyle : TerrainLayerBase
{
    public List<Vector32> Points { get; set;}
    public PointSymbolShape Symbol { get; set; }
    public PointSymbolSize SymbolSize { get; set; }
    public Color SymbolColor { get; set; }
    public bool ShowNameAnnotation { get; set; }
    public bool ShowElevationAnnotation { get; set; }
    /// <summary>
    /// With DefaultValueHandling.Populate, JSON that lacks this member sets it to false; TextColor
    /// and TextSize below likewise become null when absent.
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

    protected override Task ProcessAsync(ProjectOperationBase visitor)
    {
        return visitor.RunFuvOperation(this);
    }
}
