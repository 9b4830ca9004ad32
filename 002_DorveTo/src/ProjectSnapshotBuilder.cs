using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.NamingInfo;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Storable._1_0_0.Defaults;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Brings a project read from an older file version up to the current one. A current project is
/// taken as it is; a first-version project is converted item by item, with the defaults given here
/// for what that version did not save (terrain states, lens settings, materials).
/// </summary>
internal sealed class ProjectSnapshotBuilder : ReportSink
{
    private static readonly Color CutColor = Color.FromRgb(255, 0, 0);

    private static readonly Color FillColor = Color.FromRgb(0, 0, 255);

    private readonly List<string> _defaultTerrainStates;

    private readonly LensSettings _defaultTerrainLensSettings;

    private MessageHandlerBase _currentState;

    public ProjectSnapshotBuilder(List<string> defaultTerrainStates, LensSettings defaultTerrainLensSettings)
    {
        _defaultTerrainStates = defaultTerrainStates;
        _defaultTerrainLensSettings = defaultTerrainLensSettings;
    }

    public MessageHandlerBase GetCurrentState() => _currentState;

    public override void Report(ProjectData data)
    {
        var converter = new LayerConverter(0f, CutColor, CutColor, FillColor, FillColor);
        var items = new IEnumerable<Annotation2>[]
        {
            data.Boundaries, data.Contours, data.Dems, data.OffsetTerrainModifiers, data.Orthophotos, data.Surfaces,
            data.SurveyLines, data.SurveyPoints, data.TinTerrainModifiers, data.Positions, data.Measurements
        };
        foreach (var item in items.Where(list => list != null).SelectMany(list => list))
        {
            item.DispatchAsync(converter).GetAwaiter().GetResult();
        }

        // The naming rules of profiles, water and stockpiles are kept apart from the lookup, as in a
        // new project; rules the older file lacks come from the defaults.
        var namingInfoLookup = SurveyDefaults.CreateDefaultNamingInfos();
        if (data.NamingInfoLookup != null)
        {
            foreach (var pair in data.NamingInfoLookup)
            {
                namingInfoLookup[pair.Key] = pair.Value;
            }
        }

        var profileNamingInfo = namingInfoLookup[ProjectItemType.Profile];
        namingInfoLookup.Remove(ProjectItemType.Profile);
        var waterNamingInfo = namingInfoLookup[ProjectItemType.Water];
        namingInfoLookup.Remove(ProjectItemType.Water);
        var stockpileNamingInfo = namingInfoLookup[ProjectItemType.Stockpile];
        namingInfoLookup.Remove(ProjectItemType.Stockpile);

        _currentState = new SurveyProject
        {
            Layers = data.Layers ?? new List<string>(),
            TerrainStates = _defaultTerrainStates,
            Materials = new List<SurveyZoneStyle>(),
            DataWkt = data.DataWkt,
            ActiveTerrainState = 0,
            ActiveLayer = -1,
            ActiveMaterial = null,
            ActiveCurrencySymbol = StringResolver.ResolveString(-1973059219),
            ShowMaterialFill = true,
            UnknownMaterialColor = MaterialDefaults.DefaultUndefinedMaterialColor,
            HomePosition = data.HomePosition,
            ShowEmptyLayers = true,
            NamingInfoLookup = namingInfoLookup,
            ProfileItemNamingInfo = profileNamingInfo,
            WaterItemNamingInfo = waterNamingInfo,
            StockpileItemNamingInfo = stockpileNamingInfo,
            TerrainLensSettings = _defaultTerrainLensSettings,
            ProfileStyling = new List<SurveyLineStyle>(),
            ShownProfileStates = new List<int>(),
            Boundaries = converter.GetPolygons(),
            Contours = converter.GetContours(),
            Dems = converter.GetImages(),
            OffsetTerrainModifiers = converter.GetOffsets(),
            Orthophotos = converter.GetGrids(),
            Surfaces = converter.GetTins(),
            SurveyLines = converter.GetPolylines(),
            SurveyPoints = converter.GetPoints(),
            TinTerrainModifiers = converter.GetGeometries(),
            Positions = converter.GetPositions(),
            Measurements = converter.GetMeasurements(),
            CutFillMaps = converter.GetVolumes(),
            Multipoints = new List<PointSymbolStyle>(),
            WaterItems = new List<ClipAreaEntity>(),
            StockpileItems = null,
            Profiles = new List<ProfileEntity>()
        };
    }

    public override void ReportEntry(SurveyProject project)
    {
        _currentState = project;
    }
}
