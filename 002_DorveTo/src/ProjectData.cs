/*
 * Serializable container for a project's saved state: a list of layer names, a DataWkt string, a
 * home pose, NamingInfo per project item type, and one list per kind of project item. Every
 * property is a plain get/set pair over its field, with no copying or validation, so callers share
 * the same list instances. No constructor or initializer creates these collections. OnDispatch
 * passes the object to a ReportSink.
 */
using System;

[System.Serializable]
internal sealed class ProjectData : MessageHandlerBase
{
    /// <summary>
    /// Null until assigned, like every collection field here, so readers of any list or the lookup
    /// must handle null.
    /// </summary>
    private System.Collections.Generic.List<string> layers;

    private string dataWkt;

    private PoseDto homePosition;

    /// <summary>
    /// Keyed by ProjectItemType, so it holds at most one NamingInfo for each type.
    /// </summary>
    private System.Collections.Generic.Dictionary<DorveTo.Core.Common.Domain.Project.ProjectItemType, DorveTo.Core.Common.Domain.NamingInfo.NamingInfo> namingInfoLookup;

    private System.Collections.Generic.List<PolygonAnnotation> boundaries;

    private System.Collections.Generic.List<ContourItem> contours;

    private System.Collections.Generic.List<FileEntry> dems;

    private System.Collections.Generic.List<DrawingOrderItem> offsetTerrainModifiers;

    private System.Collections.Generic.List<LayerSettings> orthophotos;

    private System.Collections.Generic.List<TinStyle> surfaces;

    private System.Collections.Generic.List<PolylineStyle2> surveyLines;

    private System.Collections.Generic.List<PointSymbolStyle2> surveyPoints;

    private System.Collections.Generic.List<IGeometrySource> tinTerrainModifiers;

    private System.Collections.Generic.List<IPositionSource> positions;

    private System.Collections.Generic.List<ProfileMeasurement> measurements;

    public System.Collections.Generic.List<string> Layers
    {
        get
        {
            return this.layers;
        }

        set
        {
            this.layers = value;
        }
    }

    public string DataWkt
    {
        get
        {
            return this.dataWkt;
        }

        set
        {
            this.dataWkt = value;
        }
    }

    public PoseDto HomePosition
    {
        get
        {
            return this.homePosition;
        }

        set
        {
            this.homePosition = value;
        }
    }

    /// <summary>
    /// With Populate, Json.NET assigns the declared default, null, when the key is absent during
    /// deserialization. This lets project JSON that lacks this member still load.
    /// </summary>
    [System.ComponentModel.DefaultValue(value: null)]
    [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
    public System.Collections.Generic.Dictionary<DorveTo.Core.Common.Domain.Project.ProjectItemType, DorveTo.Core.Common.Domain.NamingInfo.NamingInfo> NamingInfoLookup
    {
        get
        {
            return this.namingInfoLookup;
        }

        set
        {
            this.namingInfoLookup = value;
        }
    }

    public System.Collections.Generic.List<PolygonAnnotation> Boundaries
    {
        get
        {
            return this.boundaries;
        }

        set
        {
            this.boundaries = value;
        }
    }

    public System.Collections.Generic.List<ContourItem> Contours
    {
        get
        {
            return this.contours;
        }

        set
        {
            this.contours = value;
        }
    }

    public System.Collections.Generic.List<FileEntry> Dems
    {
        get
        {
            return this.dems;
        }

        set
        {
            this.dems = value;
        }
    }

    public System.Collections.Generic.List<DrawingOrderItem> OffsetTerrainModifiers
    {
        get
        {
            return this.offsetTerrainModifiers;
        }

        set
        {
            this.offsetTerrainModifiers = value;
        }
    }

    public System.Collections.Generic.List<LayerSettings> Orthophotos
    {
        get
        {
            return this.orthophotos;
        }

        set
        {
            this.orthophotos = value;
        }
    }

    public System.Collections.Generic.List<TinStyle> Surfaces
    {
        get
        {
            return this.surfaces;
        }

        set
        {
            this.surfaces = value;
        }
    }

    public System.Collections.Generic.List<PolylineStyle2> SurveyLines
    {
        get
        {
            return this.surveyLines;
        }

        set
        {
            this.surveyLines = value;
        }
    }

    public System.Collections.Generic.List<PointSymbolStyle2> SurveyPoints
    {
        get
        {
            return this.surveyPoints;
        }

        set
        {
            this.surveyPoints = value;
        }
    }

    public System.Collections.Generic.List<IGeometrySource> TinTerrainModifiers
    {
        get
        {
            return this.tinTerrainModifiers;
        }

        set
        {
            this.tinTerrainModifiers = value;
        }
    }

    /// <summary>
    /// Same missing-key handling as NamingInfoLookup: an absent member is populated with null.
    /// </summary>
    [System.ComponentModel.DefaultValue(value: null)]
    [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
    public System.Collections.Generic.List<IPositionSource> Positions
    {
        get
        {
            return this.positions;
        }

        set
        {
            this.positions = value;
        }
    }

    /// <summary>
    /// Also populated with null when absent from the JSON.
    /// </summary>
    [System.ComponentModel.DefaultValue(value: null)]
    [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
    public System.Collections.Generic.List<ProfileMeasurement> Measurements
    {
        get
        {
            return this.measurements;
        }

        set
        {
            this.measurements = value;
        }
    }

    /// <summary>
    /// Double dispatch: the sink's Report overload for ProjectData receives this instance.
    /// </summary>
    protected override void OnDispatch(ReportSink seedWorksBase)
    {
        seedWorksBase.Report(this);
    }
}
