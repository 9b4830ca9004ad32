/*
 * Turns drawing items into new style and entity records and appends each record to one of twelve
 * lists by kind. The items arrive one at a time through the VisitAsync overloads inherited from
 * ItemVisitorBase. Most overloads copy the item's visibility, descriptor, number and layer id,
 * then set TerrainStateId to 0 and fill in the fields for that kind. Every overload returns an
 * already completed task, so no work is left pending. The grid transparency and four cut/fill
 * colours given to the constructor are read only when a TIN item is visited. Callers visit the
 * items and then collect the results through the Get methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using Colors = DorveTo.Core.Common.Toolkit.Color.Colors;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// The state lives in the twelve lists and grows with every visit. Nothing checks for duplicates,
/// so visiting the same item twice appends two records, and reusing one converter piles up records
/// across runs.
/// </summary>
internal sealed class LayerConverter : ItemVisitorBase
{
    /// <summary>
    /// Copied into every cut/fill entity made from a TIN item; raster grids keep the transparency
    /// of their own visited item instead.
    /// </summary>
    private readonly float _gridTransparency;
    /// <summary>
    /// These colours set the ends of the colour range for cut/fill entities. They pair with the
    /// fixed differences set in the TIN overload, where cut runs from 0 down to -10 and fill from 0
    /// up to 10.
    /// </summary>
    private readonly Color _minCutColor;
    private readonly Color _maxCutColor;
    private readonly Color _minFillColor;
    private readonly Color _maxFillColor;

    /// <summary>
    /// Each getter hands out its list by reference, with no copy, so a caller holding the list also
    /// sees records that later visits add.
    /// </summary>
    private List<PolygonStyle> _polygons;
    private List<ContourStyle> _contours;
    private List<ClipItem> _images;
    private List<OffsetEntity> _offsets;
    private List<RasterLayerSettings> _grids;
    private List<TinEntity> _tins;
    private List<PolylineStyle> _polylines;
    private List<PointSymbolStyle3> _points;
    private List<TinTerrainModifier2> _geometries;
    private List<PositionEntity> _positions;
    private List<SlopeMeasurementAnnotation> _measurements;
    private List<CutFillEntity> _volumes;

    public LayerConverter(float gridTransparency, Color minCutColor, Color maxCutColor, Color minFillColor, Color maxFillColor)
    {
        _gridTransparency = gridTransparency;
        _minCutColor = minCutColor;
        _maxCutColor = maxCutColor;
        _minFillColor = minFillColor;
        _maxFillColor = maxFillColor;

        // Routed through the setters so that every list exists before the first visit. If a list
        // is later replaced with null, the next visit of that kind throws NullReferenceException
        // from Add.
        SetPolygons(new List<PolygonStyle>());
        SetContours(new List<ContourStyle>());
        SetImages(new List<ClipItem>());
        SetOffsets(new List<OffsetEntity>());
        SetGrids(new List<RasterLayerSettings>());
        SetTins(new List<TinEntity>());
        SetPolylines(new List<PolylineStyle>());
        SetPoints(new List<PointSymbolStyle3>());
        SetGeometries(new List<TinTerrainModifier2>());
        SetPositions(new List<PositionEntity>());
        SetMeasurements(new List<SlopeMeasurementAnnotation>());
        SetVolumes(new List<CutFillEntity>());
    }

    public List<PolygonStyle> GetPolygons() => _polygons;

    /// <summary>
    /// Replacing a list sends later records into the caller's list; records already added stay in
    /// the old one.
    /// </summary>
    public void SetPolygons(List<PolygonStyle> polygons) => _polygons = polygons;

    public List<ContourStyle> GetContours() => _contours;

    public void SetContours(List<ContourStyle> contours) => _contours = contours;

    public List<ClipItem> GetImages() => _images;

    public void SetImages(List<ClipItem> images) => _images = images;

    public List<OffsetEntity> GetOffsets() => _offsets;

    public void SetOffsets(List<OffsetEntity> offsets) => _offsets = offsets;

    public List<RasterLayerSettings> GetGrids() => _grids;

    public void SetGrids(List<RasterLayerSettings> grids) => _grids = grids;

    public List<TinEntity> GetTins() => _tins;

    public void SetTins(List<TinEntity> tins) => _tins = tins;

    public List<PolylineStyle> GetPolylines() => _polylines;

    public void SetPolylines(List<PolylineStyle> polylines) => _polylines = polylines;

    public List<PointSymbolStyle3> GetPoints() => _points;

    public void SetPoints(List<PointSymbolStyle3> points) => _points = points;

    public List<TinTerrainModifier2> GetGeometries() => _geometries;

    public void SetGeometries(List<TinTerrainModifier2> geometries) => _geometries = geometries;

    public List<PositionEntity> GetPositions() => _positions;

    public void SetPositions(List<PositionEntity> positions) => _positions = positions;

    public List<SlopeMeasurementAnnotation> GetMeasurements() => _measurements;

    public void SetMeasurements(List<SlopeMeasurementAnnotation> measurements) => _measurements = measurements;

    public List<CutFillEntity> GetVolumes() => _volumes;

    public void SetVolumes(List<CutFillEntity> volumes) => _volumes = volumes;

    /// <summary>
    /// Point symbols keep the name and elevation annotation flags from the item, but XY annotation
    /// is always switched off.
    /// </summary>
    public override Task VisitAsync(PointSymbolStyle2 item)
    {
        GetPoints().Add(new PointSymbolStyle3
        {
            IsVisible = item.IsVisible,
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            Location = item.Location,
            Symbol = item.Symbol,
            SymbolColor = item.SymbolColor,
            SymbolSize = item.SymbolSize,
            ShowNameAnnotation = item.ShowNameAnnotation,
            ShowElevationAnnotation = item.ShowElevationAnnotation,
            ShowXyAnnotation = false
        });
        return Task.CompletedTask;
    }

    public override Task VisitAsync(PolylineStyle2 item)
    {
        GetPolylines().Add(new PolylineStyle
        {
            IsVisible = item.IsVisible,
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            LineColor = item.LineColor,
            Polyline = item.Polyline,
            Width = item.Width,
            ShowNameAnnotation = item.ShowNameAnnotation
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Area annotation is always off for converted polygons, whatever the source item carried.
    /// </summary>
    public override Task VisitAsync(PolygonAnnotation item)
    {
        GetPolygons().Add(new PolygonStyle
        {
            IsVisible = item.IsVisible,
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            LineColor = item.LineColor,
            Polygon = item.Polygon,
            Width = item.Width,
            ShowNameAnnotation = item.ShowNameAnnotation,
            ShowAreaAnnotation = false
        });
        return Task.CompletedTask;
    }

    public override Task VisitAsync(TinStyle item)
    {
        // The item's LineColor replaces TinLineColor unless it compares equal to the all-zero ARGB
        // colour. For example, an opaque red LineColor gives red TIN lines, while
        // FromArgb(0,0,0,0) keeps the item's own TinLineColor.
        var tinLineColor = item.TinLineColor;
        var lineColor = item.LineColor;
        if (lineColor != Color.FromArgb(0, 0, 0, 0))
        {
            tinLineColor = lineColor;
        }

        // The outline is traced over a mesh built from the TIN geometry. If tracing gives null, or
        // its leader is null, the method returns before adding anything, so that item yields
        // neither volume entities nor a TIN entity.
        var outline = MeshExtensions.TraceOutline(TriangulationMesh.Create(item.TinGeometry))?.GetLeader();
        if (outline == null)
        {
            return Task.CompletedTask;
        }

        // Converted once, and every cut/fill entity this item produces shares it by reference.
        var clipPolygon = SurfaceExtensions.ToPolygonDto(GeometryExtensions5.ToPolygon(outline));

        // Each volume change becomes its own cut/fill entity holding a single record. Three
        // changes give three entities with the same clip polygon and ReferenceTin; no changes give
        // none, and the TIN entity below is still added.
        foreach (var volume in item.Volumes.Select(CreateVolumeRecord))
        {
            // The fixed difference bounds here match those that CreateVolumeRecord writes into
            // each record. Changing one side alone leaves the entity and its record with different
            // ranges.
            GetVolumes().Add(new CutFillEntity
            {
                Descriptor = item.Descriptor,
                Number = item.Number,
                LayerId = item.LayerId,
                TerrainStateId = 0,
                IsVisible = item.IsVisible,
                ReadOrder = 0,
                ClipPolygon = clipPolygon,
                Transparency = _gridTransparency,
                MinCutColor = _minCutColor,
                MaxCutColor = _maxCutColor,
                MinCutDifference = 0d,
                MaxCutDifference = -10d,
                MinFillColor = _minFillColor,
                MaxFillColor = _maxFillColor,
                MinFillDifference = 0d,
                MaxFillDifference = 10d,
                ReferenceStateId = null,
                ShowNameAnnotation = false,
                Volumes = new List<CutFillRecord> { volume },
                ShowVolumeAnnotation = false,
                ReferenceTin = item.TinGeometry
            });
        }

        // Added only once the outline check has passed, and after all of this item's volume
        // entities.
        GetTins().Add(new TinEntity
        {
            IsVisible = item.IsVisible,
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            TinLineColor = tinLineColor,
            TinLineThickness = item.TinLineThickness,
            ShowTin = item.ShowTin,
            ShowContours = item.ShowContours,
            ContourInterval = item.ContourInterval,
            ContourLineColor = item.ContourLineColor,
            TinGeometry = item.TinGeometry,
            ShowNameAnnotation = item.ShowNameAnnotation
        });
        return Task.CompletedTask;
    }

    public override Task VisitAsync(ContourItem item)
    {
        GetContours().Add(new ContourStyle
        {
            IsVisible = item.IsVisible,
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            LineColor = item.LineColor,
            ContourInterval = item.ContourInterval,
            ContourLines = item.ContourLines
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Read order and type pass through unchanged; this converter does no sorting, so each list
    /// keeps visit order.
    /// </summary>
    public override Task VisitAsync(IGeometrySource item)
    {
        GetGeometries().Add(new TinTerrainModifier2
        {
            IsVisible = item.IsVisible,
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            Geometry = item.Geometry,
            ReadOrder = item.ReadOrder,
            Type = item.Type
        });
        return Task.CompletedTask;
    }

    public override Task VisitAsync(DrawingOrderItem item)
    {
        GetOffsets().Add(new OffsetEntity
        {
            IsVisible = item.IsVisible,
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            ReadOrder = item.ReadOrder,
            Geometry = item.Geometry,
            Offset = item.Offset
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// OffsetZ is always 0 for converted images.
    /// </summary>
    public override Task VisitAsync(FileEntry item)
    {
        GetImages().Add(new ClipItem
        {
            IsVisible = item.IsVisible,
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            ReadOrder = item.ReadOrder,
            FileFullName = item.FileFullName,
            ClipPolygon = item.ClipPolygon,
            OffsetZ = 0d
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// The clip polygon, the no-data colour and the no-data tolerance all pass through from the
    /// item unchanged.
    /// </summary>
    public override Task VisitAsync(LayerSettings item)
    {
        GetGrids().Add(new RasterLayerSettings
        {
            IsVisible = item.IsVisible,
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            ReadOrder = item.ReadOrder,
            FileFullName = item.FileFullName,
            Transparency = item.Transparency,
            NoDataColor = item.NoDataColor,
            NoDataTolerance = item.NoDataTolerance,
            ClipPolygon = item.ClipPolygon
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Line colour, text colour, text size and measurement style are the same fixed values for
    /// every measurement; only the type and polyline come from the item.
    /// </summary>
    public override Task VisitAsync(ProfileMeasurement item)
    {
        GetMeasurements().Add(new SlopeMeasurementAnnotation
        {
            IsVisible = item.IsVisible,
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            MeasurementType = item.MeasurementType,
            Polyline = item.Polyline,
            LineColor = Colors.Yellow,
            TextColor = Colors.Yellow,
            TextSize = TextSize.Normal,
            SlopeMeasurementStyle = SlopeMeasurementStyle.RatioAndSlope
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// IsVisible is not assigned here, so positions keep whatever visibility PositionEntity starts
    /// with.
    /// </summary>
    public override Task VisitAsync(IPositionSource item)
    {
        GetPositions().Add(new PositionEntity
        {
            Descriptor = item.Descriptor,
            Number = item.Number,
            LayerId = item.LayerId,
            TerrainStateId = 0,
            Position = item.Position
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Maps AddedVolume to FillVolume and RemovedVolume to CutVolume and marks the record dirty.
    /// Each call makes a new Guid, so converting the same TIN twice gives records with different
    /// ids.
    /// </summary>
    private static CutFillRecord CreateVolumeRecord(VolumeChange change)
    {
        return new CutFillRecord
        {
            ActiveTerrainStateId = 0,
            ReferenceTerrainStateId = null,
            FillVolume = change.AddedVolume,
            CutVolume = change.RemovedVolume,
            MinCutHeightDifference = 0d,
            MaxCutHeightDifference = -10d,
            MinFillHeightDifference = 0d,
            MaxFillHeightDifference = 10d,
            IsDirty = true,
            Id = Guid.NewGuid()
        };
    }
}
