/*
 * Converts a tree of source entities into per-kind output records through visitor callbacks. Each
 * Visit override reads one entity's getters, builds a fresh record, and appends it to the list for
 * that kind. Layer, terrain-state and material ids are translated through three optional
 * dictionaries, and a null dictionary leaves ids unchanged. The lists are never cleared, so the
 * caller visits every entity first and then reads the accumulated lists through the getters.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds state across Visit calls: items pile up in visit order, and reusing one instance for a
/// second traversal appends to the earlier results.
/// </summary>
internal sealed class LayerItemBuilder : ItemVisitor2
{
    /// <summary>
    /// Source layer id to target layer id; may be null, in which case MapLayer returns ids as they
    /// are.
    /// </summary>
    private readonly IDictionary<int, int> _layers;
    /// <summary>
    /// Source terrain-state id to target id; used for each item's GetHeight value and for reference
    /// and volume record indices; null means no translation.
    /// </summary>
    private readonly IDictionary<int, int> _terrainStates;
    /// <summary>
    /// Source material id to target id, used only by the IScopedItem visit; null means no
    /// translation.
    /// </summary>
    private readonly IDictionary<int, int> _materials;

    /// <summary>
    /// One output list per record kind, each created once in the constructor and never replaced, so
    /// a getter always returns the same instance.
    /// </summary>
    private readonly List<PolygonStyle> _polygons;
    private readonly List<ContourStyle> _contours;
    private readonly List<ClipItem> _clipItems;
    private readonly List<OffsetEntity> _offsets;
    private readonly List<RasterLayerSettings> _rasters;
    private readonly List<TinEntity> _tins;
    private readonly List<PolylineStyle> _polylines;
    private readonly List<PointSymbolStyle3> _points;
    private readonly List<TinTerrainModifier2> _terrainModifiers;
    private readonly List<SlopeMeasurementAnnotation> _slopeMeasurements;
    private readonly List<PositionEntity> _positions;
    private readonly List<CutFillEntity> _cutFills;
    private readonly List<VolumeEntity> _volumes;
    private readonly List<PointSymbolStyle> _multiPoints;
    private readonly List<ClipAreaEntity> _clipAreas;
    private readonly List<ProfileEntity> _profiles;

    /// <summary>
    /// The three dictionaries are stored as given, and any of them may be null; a missing key in a
    /// non-null one only surfaces later, when a Visit call looks it up.
    /// </summary>
    public LayerItemBuilder(IDictionary<int, int> layers, IDictionary<int, int> terrainStates, IDictionary<int, int> materials)
    {
        _layers = layers;
        _terrainStates = terrainStates;
        _materials = materials;
        _polygons = new List<PolygonStyle>();
        _contours = new List<ContourStyle>();
        _clipItems = new List<ClipItem>();
        _offsets = new List<OffsetEntity>();
        _rasters = new List<RasterLayerSettings>();
        _tins = new List<TinEntity>();
        _polylines = new List<PolylineStyle>();
        _points = new List<PointSymbolStyle3>();
        _terrainModifiers = new List<TinTerrainModifier2>();
        _slopeMeasurements = new List<SlopeMeasurementAnnotation>();
        _positions = new List<PositionEntity>();
        _cutFills = new List<CutFillEntity>();
        _multiPoints = new List<PointSymbolStyle>();
        _clipAreas = new List<ClipAreaEntity>();
        _volumes = new List<VolumeEntity>();
        _profiles = new List<ProfileEntity>();
    }

    /// <summary>
    /// Getters hand out the live lists rather than copies, so changes a caller makes show up in
    /// later Visit calls and the other way round; the Visit methods also add through these getters.
    /// </summary>
    public List<PolygonStyle> GetPolygonLayers() => _polygons;
    public List<ContourStyle> GetGridLayers() => _contours;
    public List<ClipItem> GetImageLayers() => _clipItems;
    public List<OffsetEntity> GetOffsetLayers() => _offsets;
    public List<RasterLayerSettings> GetRasterLayers() => _rasters;
    public List<TinEntity> GetTinLayers() => _tins;
    public List<PolylineStyle> GetPolylineLayers() => _polylines;
    public List<PointSymbolStyle3> GetPointLayers() => _points;
    public List<TinTerrainModifier2> GetShapeLayers() => _terrainModifiers;
    public List<SlopeMeasurementAnnotation> GetMeasurementLayers() => _slopeMeasurements;
    public List<PositionEntity> GetPositionLayers() => _positions;
    public List<CutFillEntity> GetVolumeLayers() => _cutFills;
    public List<VolumeEntity> GetMaterialVolumeLayers() => _volumes;
    public List<PointSymbolStyle> GetMultiPointLayers() => _multiPoints;
    public List<ClipAreaEntity> GetLevelLayers() => _clipAreas;
    /// <summary>
    /// Unlike the other outputs this is a property, and Visit(IStyledLayer) adds to it through the
    /// property.
    /// </summary>
    public List<ProfileEntity> Profiles => _profiles;

    /// <summary>
    /// Builds a single-point symbol record; the name annotation flag comes from IsActive, and the
    /// terrain state comes from GetHeight passed through MapTerrainState, so with a map {3→7} a
    /// height value of 3 is stored as 7.
    /// </summary>
    public override void Visit(PointElement entity)
    {
        var item = new PointSymbolStyle3();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        // Throws if _layers is non-null and lacks this entity's layer id, and the item is then not
        // added.
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.Location = entity.GetLocation();
        item.Symbol = entity.GetSymbolShape();
        item.SymbolColor = entity.GetSymbolColor();
        item.SymbolSize = entity.GetSymbolSize();
        item.ShowNameAnnotation = entity.IsActive();
        item.ShowElevationAnnotation = entity.GetShowElevationAnnotation();
        item.ShowXyAnnotation = entity.GetShowXyAnnotation();
        item.TextColor = entity.GetFontColor();
        item.TextSize = entity.GetAnnotationSize();
        GetPointLayers().Add(item);
    }

    /// <summary>
    /// Builds a polyline record; the line geometry is converted from GetStyle through
    /// SurfaceExtensions.ToMeshModel.
    /// </summary>
    public override void Visit(IStyledItem entity)
    {
        var item = new PolylineStyle();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.LineColor = entity.GetColor();
        item.Polyline = SurfaceExtensions.ToMeshModel(entity.GetStyle());
        item.Width = entity.Width;
        item.ShowNameAnnotation = entity.IsActive();
        item.TextColor = entity.GetFontColor();
        item.TextSize = entity.GetAnnotationSize();
        GetPolylineLayers().Add(item);
    }

    /// <summary>
    /// Builds a polygon record; ShowAreaAnnotation is driven by IsStrokeEnabled and the outline is
    /// converted from GetStrokeStyle.
    /// </summary>
    public override void Visit(IStrokeStyleProvider entity)
    {
        var item = new PolygonStyle();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.LineColor = entity.GetStrokeColor();
        item.Polygon = SurfaceExtensions.ToSurfaceModel(entity.GetStrokeStyle());
        item.Width = entity.Width;
        item.ShowNameAnnotation = entity.IsActive();
        item.ShowAreaAnnotation = entity.IsStrokeEnabled();
        item.TextColor = entity.GetFontColor();
        item.TextSize = entity.GetAnnotationSize();
        GetPolygonLayers().Add(item);
    }

    /// <summary>
    /// Builds a TIN record that copies the TIN and contour display settings and converts the
    /// surface with MeshExtensions.ToMesh.
    /// </summary>
    public override void Visit(IMarkerStyle entity)
    {
        var item = new TinEntity();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.TinLineColor = entity.TinLineColor;
        item.TinLineThickness = entity.TinLineThickness;
        item.ShowTin = entity.ShowSurfaceTin;
        item.ShowContours = entity.ShowSurfaceContours;
        item.ContourInterval = entity.ContourInterval;
        item.ContourLineColor = entity.ContourLineColor;
        item.TinGeometry = MeshExtensions.ToMesh(entity.Tin);
        item.ShowNameAnnotation = entity.IsActive();
        item.TextColor = entity.GetFontColor();
        item.TextSize = entity.GetAnnotationSize();
        GetTinLayers().Add(item);
    }

    /// <summary>
    /// Builds a terrain modifier record; it carries read order and modifier type but no annotation
    /// or colour settings.
    /// </summary>
    public override void Visit(ITerrainSource entity)
    {
        var item = new TinTerrainModifier2();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.Geometry = MeshExtensions.ToMesh(entity.GetTerrainSource());
        item.ReadOrder = entity.GetReadOrder();
        item.Type = entity.GetModifierType();
        GetShapeLayers().Add(item);
    }

    /// <summary>
    /// The geometry is turned into a point list and materialised with ToList into a new PathGraph,
    /// and GetTolerance supplies the offset distance.
    /// </summary>
    public override void Visit(IDocumentModel2 entity)
    {
        var item = new OffsetEntity();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.ReadOrder = entity.GetReadOrder();
        item.Geometry = new PathGraph { Vertices = GeometryExtensions5.ToPointList(entity.GetGeometry()).ToList() };
        item.Offset = entity.GetTolerance();
        GetOffsetLayers().Add(item);
    }

    /// <summary>
    /// Builds an image clip record from a file name, an optional clip polygon and a Z offset.
    /// </summary>
    public override void Visit(IScalableItem entity)
    {
        var item = new ClipItem();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.ReadOrder = entity.GetReadOrder();
        item.FileFullName = entity.GetValidatedFileText();
        var clipPolygon = entity.GetClipPolygon();
        // A null clip polygon still produces a PathGraph, just with null Vertices, so readers must
        // test Vertices and not ClipPolygon.
        item.ClipPolygon = new PathGraph { Vertices = clipPolygon == null ? null : GeometryExtensions5.ToPointList(clipPolygon).ToList() };
        item.OffsetZ = entity.GetOffsetZ();
        GetImageLayers().Add(item);
    }

    /// <summary>
    /// Builds a raster record; its clip polygon follows the same null handling as the image clip
    /// record, a PathGraph with null Vertices.
    /// </summary>
    public override void Visit(IColorLayer entity)
    {
        var item = new RasterLayerSettings();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.ReadOrder = entity.GetReadOrder();
        item.FileFullName = entity.GetValidatedFileText();
        item.Transparency = entity.GetImageTransparency();
        item.NoDataColor = entity.NoDataColor;
        // The no-data tolerance is taken from GetNoDataTolerance.
        item.NoDataTolerance = entity.GetNoDataTolerance();
        var clipPolygon = entity.GetClipPolygon();
        item.ClipPolygon = new PathGraph { Vertices = clipPolygon == null ? null : GeometryExtensions5.ToPointList(clipPolygon).ToList() };
        GetRasterLayers().Add(item);
    }

    /// <summary>
    /// Builds a slope measurement record by copying the entity's properties directly, with no
    /// conversion other than the id mapping.
    /// </summary>
    public override void Visit(AccountEvent entity)
    {
        var item = new SlopeMeasurementAnnotation();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.MeasurementType = entity.MeasurementType;
        item.Polyline = entity.Polyline3D;
        item.TextColor = entity.AnnotationColor;
        item.TextSize = entity.AnnotationSize;
        item.LineColor = entity.LineColor;
        item.SlopeMeasurementStyle = entity.SlopeMeasurementStyle;
        GetMeasurementLayers().Add(item);
    }

    /// <summary>
    /// IsVisible is never assigned here, so position records keep whatever default PositionEntity
    /// gives that property.
    /// </summary>
    public override void Visit(PositionItem entity)
    {
        var item = new PositionEntity();
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.Position = SurfaceExtensions.ToPose(entity.Position);
        GetPositionLayers().Add(item);
    }

    /// <summary>
    /// Builds a cut/fill record; the reference state is optional and is translated only when
    /// present, so a null stays null instead of being looked up.
    /// </summary>
    public override void Visit(ICompositeItem entity)
    {
        int? referenceStateId = null;
        if (entity.GetReferenceStateId().HasValue)
        {
            referenceStateId = MapTerrainState(entity.GetReferenceStateId().Value);
        }

        // Volume records are rebuilt with remapped terrain-state indices before the item is filled
        // in; a missing key throws here, before any record is created.
        var volumes = MapVolumes(entity.GetRecords());

        var item = new CutFillEntity();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.ReadOrder = entity.GetReadOrder();
        // GetTransparency's value is narrowed to float by the cast.
        item.Transparency = (float)entity.GetTransparency();
        // Min/max cut and fill colours are read from GetMinCutColor, GetMaxCutColor, GetMinFillColor
        // and GetMaxFillColor in this order; keep the pairs matched if either side changes.
        item.MinCutColor = entity.GetMinCutColor();
        item.MaxCutColor = entity.GetMaxCutColor();
        item.MinCutDifference = entity.GetMinCutDifference();
        item.MaxCutDifference = entity.GetMaxCutDifference();
        item.MinFillColor = entity.GetMinFillColor();
        item.MaxFillColor = entity.GetMaxFillColor();
        item.MinFillDifference = entity.GetMinFillDifference();
        item.MaxFillDifference = entity.GetMaxFillDifference();
        item.ReferenceStateId = referenceStateId;
        // Each remapped record becomes one DTO, in the same order as GetRecords returned them.
        item.Volumes = volumes.Select(volume => SurfaceExtensions.ToVolumeDto(volume)).ToList();
        item.ShowNameAnnotation = entity.IsActive();
        item.ShowVolumeAnnotation = entity.ShowsVolume();
        item.ShowSpotHeightAnnotations = entity.ShowsSpotHeightAnnotations();
        // Spot-height spacing is taken from GetSpotHeightSpacing.
        item.SpotHeightSpacing = entity.GetSpotHeightSpacing();
        // The clip polygon goes to ToPolygonDto without the null test that the IScopedItem visit
        // applies.
        item.ClipPolygon = SurfaceExtensions.ToPolygonDto(entity.GetClipPolygon());
        item.ReferenceTin = MeshExtensions.ToMesh(entity.GetSurface());
        item.TextColor = entity.GetFontColor();
        item.TextSize = entity.GetAnnotationSize();
        GetVolumeLayers().Add(item);
    }

    /// <summary>
    /// Builds a material volume record; it remaps the volumes first and the reference state second,
    /// the reverse of the cut/fill visit, which only changes which lookup throws first when both
    /// keys are missing.
    /// </summary>
    public override void Visit(IScopedItem entity)
    {
        var volumes = MapVolumes(entity.GetRecords());

        int? referenceStateId = null;
        if (entity.GetReferenceStateId().HasValue)
        {
            referenceStateId = MapTerrainState(entity.GetReferenceStateId().Value);
        }

        var item = new VolumeEntity();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        // GetOptionalIndex supplies the material id; a null id stays null even when a material map
        // exists.
        item.MaterialId = MapMaterial(entity.GetOptionalIndex());
        item.Volumes = volumes.Select(volume => SurfaceExtensions.ToVolumeDto(volume)).ToList();
        item.ShowNameAnnotation = entity.IsActive();
        item.ShowVolumeAnnotation = entity.ShowsVolume();
        item.ReferenceTin = MeshExtensions.ToMesh(entity.GetSurface());
        var clipPolygon = entity.GetClipPolygon();
        // Here a missing clip polygon yields a null ClipPolygon, not an empty wrapper.
        item.ClipPolygon = clipPolygon == null ? null : SurfaceExtensions.ToPolygonDto(clipPolygon);
        item.ReferenceStateId = referenceStateId;
        item.TextColor = entity.GetFontColor();
        item.TextSize = entity.GetAnnotationSize();
        GetMaterialVolumeLayers().Add(item);
    }

    /// <summary>
    /// Builds a multi-point record; the elevation annotation flag is read from IsFilled and the XY
    /// flag from IsOutlined.
    /// </summary>
    public override void Visit(IPointSymbol entity)
    {
        var item = new PointSymbolStyle();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        // ToList copies the points into a new list owned by the record.
        item.Points = entity.GetLayers().ToList();
        item.Symbol = entity.GetShape();
        item.SymbolColor = entity.GetColor();
        item.SymbolSize = entity.GetSize();
        item.ShowNameAnnotation = entity.IsActive();
        item.ShowElevationAnnotation = entity.IsFilled();
        item.ShowXyAnnotation = entity.IsOutlined();
        item.TextColor = entity.GetFontColor();
        item.TextSize = entity.GetAnnotationSize();
        GetMultiPointLayers().Add(item);
    }

    /// <summary>
    /// Builds a level record holding GetWaterLevel as Level; the clip polygon is converted without
    /// a null check.
    /// </summary>
    public override void Visit(AreaResult entity)
    {
        var item = new ClipAreaEntity();
        item.IsVisible = entity.IsVisible;
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.Level = entity.GetWaterLevel();
        item.ClipPolygon = new PathGraph { Vertices = GeometryExtensions5.ToPointList(entity.GetClipPolygon()).ToList() };
        GetLevelLayers().Add(item);
    }

    /// <summary>
    /// Builds a profile record whose line is converted from GetLayerKind with
    /// SurfaceExtensions.ToLineModel.
    /// </summary>
    public override void Visit(IStyledLayer entity)
    {
        var item = new ProfileEntity();
        item.Descriptor = entity.GetName();
        item.Number = entity.GetOrder();
        item.LayerId = MapLayer(entity.GetLayerId());
        item.TerrainStateId = MapTerrainState(entity.GetHeight());
        item.IsVisible = entity.IsVisible;
        item.ProfileLine = SurfaceExtensions.ToLineModel(entity.GetLayerKind());
        item.LineColor = entity.GetLayerColor();
        item.ShowNameAnnotation = entity.IsActive();
        item.TextColor = entity.GetFontColor();
        item.TextSize = entity.GetAnnotationSize();
        Profiles.Add(item);
    }

    /// <summary>
    /// Returns the id unchanged when no map was given; otherwise looks it up, so with {5→12} an id
    /// of 5 becomes 12, and an id not in the map throws KeyNotFoundException.
    /// </summary>
    private int MapLayer(int layerId)
    {
        if (_layers == null)
        {
            return layerId;
        }

        return _layers[layerId];
    }

    /// <summary>
    /// Same rule as MapLayer, applied to terrain-state ids, including the exception on an unmapped
    /// id.
    /// </summary>
    private int MapTerrainState(int terrainStateId)
    {
        if (_terrainStates == null)
        {
            return terrainStateId;
        }

        return _terrainStates[terrainStateId];
    }

    /// <summary>
    /// Passes the value through when there is no map or no id; only a present id is looked up, and
    /// it throws if it is unmapped.
    /// </summary>
    private int? MapMaterial(int? materialId)
    {
        if (_materials == null || !materialId.HasValue)
        {
            return materialId;
        }

        return _materials[materialId.Value];
    }

    /// <summary>
    /// Returns new records and leaves the inputs untouched; only the two terrain-state indices are
    /// translated and the other fields are copied across. With the map {2→9}, a record with indices
    /// (2, null) becomes (9, null). An empty input gives an empty list.
    /// </summary>
    private List<MeasurementRecord2> MapVolumes(IEnumerable<MeasurementRecord2> volumes)
    {
        var result = new List<MeasurementRecord2>();
        foreach (var volume in volumes)
        {
            int? firstIndex = volume.GetFirstIndex().HasValue
                ? MapTerrainState(volume.GetFirstIndex().Value)
                : volume.GetFirstIndex();
            int? secondIndex = volume.GetSecondIndex().HasValue
                ? MapTerrainState(volume.GetSecondIndex().Value)
                : volume.GetSecondIndex();
            result.Add(new MeasurementRecord2(firstIndex, secondIndex, volume.GetX(), volume.GetY(), volume.GetZ(), volume.GetWidth(), volume.GetHeight(), volume.GetDepth(), volume.IsDirty, volume.GetKey()));
        }

        return result;
    }
}
