/*
 * Holds one layer's settings, mostly as JSON-mapped properties, and plugs into the visitor pattern
 * by handing itself to the visitor's async visit. With DefaultValueHandling.Populate, a property
 * missing from the JSON is set to its default on deserialization, not left unset.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorveTo.Core.Common.Toolkit.Color;

[Serializable]
internal sealed class LayerSettings : Annotation2
{
    public string FileFullName { get; set; }

    public int ReadOrder { get; set; }

    [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public PathGraph ClipPolygon { get; set; }

    [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public float Transparency { get; set; }

    /// <summary>
    /// This has no DefaultValue attribute, so Populate falls back to the default of the Color type
    /// when the property is absent.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Color NoDataColor { get; set; }

    [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public byte NoDataTolerance { get; set; }

    /// <summary>
    /// Passes this to the visitor, which picks the overload for LayerSettings. The returned task is
    /// the visitor's own.
    /// </summary>
    protected override Task Accept(ItemVisitorBase visitor)
    {
        return visitor.VisitAsync(this);
    }
}
