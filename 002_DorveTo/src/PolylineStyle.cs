/*
 * Serializable polyline layer holding its vertices, width, line colour, name-annotation switch,
 * and optional text colour and size; processing hands the layer to the operation's
 * RunJxsOperation.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

[Serializable]
internal sealed class PolylineStyle : TerrainLayerBase
{
    public VertexHolder Polyline { get; set; }

    public LineThickness Width { get; set; }

    public Color LineColor { get; set; }

    public bool ShowNameAnnotation { get; set; }

    /// <summary>
    /// With DefaultValueHandling.Populate, Json.NET sets this to its declared default of null when
    /// the property is missing from the JSON.
    /// </summary>
    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Color? TextColor { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public TextSize? TextSize { get; set; }

    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        return operation.RunJxsOperation(this);
    }
}
