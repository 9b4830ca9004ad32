/*
 * A serializable polygon layer holding its vertices, line width, line colour and text annotation
 * settings. ProcessAsync passes the layer to the operation's RunGhiOperation, which decides what
 * to do with a polygon.
 */
using System;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

[Serializable]
internal sealed class PolygonStyle : TerrainLayerBase
{
  private LineThickness _width;
  private Color _lineColor;

  public VertexHolder Polygon { get; set; }

  public LineThickness Width { get => this._width; set => this._width = value; }

  public Color LineColor { get => this._lineColor; set => this._lineColor = value; }

  public bool ShowNameAnnotation { get; set; }

  /// <summary>
  /// When the JSON lacks these three properties, Json.NET fills in the DefaultValue, false or null.
  /// </summary>
  [System.ComponentModel.DefaultValue(false)]
  [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
  public bool ShowAreaAnnotation { get; set; }

  [System.ComponentModel.DefaultValue(null)]
  [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
  public Color? TextColor { get; set; }

  [System.ComponentModel.DefaultValue(null)]
  [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
  public TextSize? TextSize { get; set; }

  protected override System.Threading.Tasks.Task ProcessAsync(ProjectOperationBase v)
  {
    return v.RunGhiOperation(this);
  }
}
