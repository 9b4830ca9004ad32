/*
 * Holds a survey project's persisted settings and item collections as a JSON-serialisable object.
 * When dispatched, it reports itself as one entry to a ReportSink. Newtonsoft.Json fills the
 * properties by name. Properties marked with DefaultValueHandling.Populate take their DefaultValue
 * attribute's value when the JSON lacks their key. The others keep their type default, so files
 * missing these keys still load with defined values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DorveTo.Core.Common.Domain.NamingInfo;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Color;
using Newtonsoft.Json;

[Serializable]
internal sealed class SurveyProject : MessageHandlerBase
{
    public List<string> Layers { get; set; }

    public List<string> TerrainStates { get; set; }

    public List<SurveyZoneStyle> Materials { get; set; }

    public string DataWkt { get; set; }

    /// <summary>
    /// Has no populate default, so a file without this key leaves it at 0.
    /// </summary>
    public int ActiveTerrainState { get; set; }

    /// <summary>
    /// A missing key yields -1 rather than 0.
    /// </summary>
    [DefaultValue(-1)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int ActiveLayer { get; set; }

    /// <summary>
    /// Nullable, so a missing key gives null, which stays distinct from 0.
    /// </summary>
    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int? ActiveMaterial { get; set; }

    /// <summary>
    /// Files without this key get "EUR".
    /// </summary>
    [DefaultValue("EUR")]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public string ActiveCurrencySymbol { get; set; }

    /// <summary>
    /// Populated as true when absent, whereas a bool without this attribute would stay false.
    /// </summary>
    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool ShowMaterialFill { get; set; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Color UnknownMaterialColor { get; set; }

    public PoseDto HomePosition { get; set; }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool ShowEmptyLayers { get; set; }

    /// <summary>
    /// The explicit null defaults mean that absent keys leave this lookup and the naming, lens and
    /// styling entries below null, so readers must handle null.
    /// </summary>
    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Dictionary<ProjectItemType, NamingInfo> NamingInfoLookup { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public NamingInfo ProfileItemNamingInfo { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public NamingInfo WaterItemNamingInfo { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public NamingInfo StockpileItemNamingInfo { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public LensSettings TerrainLensSettings { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public List<SurveyLineStyle> ProfileStyling { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public List<int> ShownProfileStates { get; set; }

    /// <summary>
    /// Collections without Populate also stay null when their key is absent from the JSON.
    /// </summary>
    public List<PolygonStyle> Boundaries { get; set; }

    public List<ContourStyle> Contours { get; set; }

    public List<ClipItem> Dems { get; set; }

    public List<OffsetEntity> OffsetTerrainModifiers { get; set; }

    public List<RasterLayerSettings> Orthophotos { get; set; }

    public List<TinEntity> Surfaces { get; set; }

    public List<PolylineStyle> SurveyLines { get; set; }

    public List<PointSymbolStyle3> SurveyPoints { get; set; }

    public List<TinTerrainModifier2> TinTerrainModifiers { get; set; }
    public List<PositionEntity> Positions { get; set; }

    public List<SlopeMeasurementAnnotation> Measurements { get; set; }

    public List<CutFillEntity> CutFillMaps { get; set; }

    public List<PointSymbolStyle> Multipoints { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public List<ProfileEntity> Profiles { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public List<ClipAreaEntity> WaterItems { get; set; }

    [DefaultValue(null)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public List<VolumeEntity> StockpileItems { get; set; }

    /// <summary>
    /// Dispatch passes the whole project object to the sink in a single ReportEntry call.
    /// </summary>
    protected override void OnDispatch(ReportSink sink)
    {
        sink.ReportEntry(this);
    }
}
