/*
 * Converts visited scene items into serializable entity objects and collects them in one list.
 * Each Visit overload copies the shared fields (visibility, name, order, layer id, and GetHeight
 * into TerrainStateId) and the fields specific to that item kind. It converts geometry through the
 * SurfaceExtensions, MeshExtensions and GeometryExtensions5 helpers, then appends the result. A
 * caller builds the visitor, may call SetPoints, dispatches items to it, and reads the collected
 * list through GetEntities. The stored point collection only changes how IPointSymbol items are
 * turned into entities.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class DrawingEntityBuilder : ItemVisitor2
{
    /// <summary>
    /// Null until SetPoints is called. While it is non-null, each Visit(IPointSymbol) emits one
    /// single-point entity per element instead of one collection entity. The reference is held as
    /// given, and nothing in this class copies it.
    /// </summary>
    private IReadOnlyCollection<Vector32> thePoints;
    /// <summary>
    /// Entities are appended in visit order. Nothing in this class removes or clears entries, so
    /// one builder accumulates every item it has visited.
    /// </summary>
    private readonly List<TerrainLayerBase> theObjects;

    public DrawingEntityBuilder()
    {
        theObjects = new List<TerrainLayerBase>();
    }

    /// <summary>
    /// Returns the live list rather than a copy. Entities added by later visits appear in a list
    /// the caller already holds, and changes the caller makes affect what later callers see.
    /// </summary>
    public List<TerrainLayerBase> GetEntities() { return theObjects; }
    /// <summary>
    /// Only later Visit(IPointSymbol) calls read this value. Passing null restores the
    /// single-entity path. Passing an empty collection makes such items produce no entity at all,
    /// because the per-point loop runs zero times.
    /// </summary>
    public void SetPoints(IReadOnlyCollection<Vector32> points)
    {
        thePoints = points;
    }

    /// <summary>
    /// Maps a single point into a PointSymbolStyle3, the same type the expanded IPointSymbol path
    /// produces. IsActive feeds ShowNameAnnotation, as it does in every overload that has that
    /// field.
    /// </summary>
    public override void Visit(PointElement point)
    {
        var serializable = new PointSymbolStyle3
        {
            IsVisible = point.IsVisible,
            Descriptor = point.GetName(),
            Number = point.GetOrder(),
            LayerId = point.GetLayerId(),
            TerrainStateId = point.GetHeight(),
            Location = point.GetLocation(),
            Symbol = point.GetSymbolShape(),
            SymbolColor = point.GetSymbolColor(),
            SymbolSize = point.GetSymbolSize(),
            ShowNameAnnotation = point.IsActive(),
            ShowElevationAnnotation = point.GetShowElevationAnnotation(),
            ShowXyAnnotation = point.GetShowXyAnnotation(),
            TextColor = point.GetFontColor(),
            TextSize = point.GetAnnotationSize()
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// The polyline geometry comes from GetStyle and is converted by ToMeshModel. Width is read as
    /// a property rather than through a getter.
    /// </summary>
    public override void Visit(IStyledItem polyline)
    {
        var serializable = new PolylineStyle
        {
            IsVisible = polyline.IsVisible,
            Descriptor = polyline.GetName(),
            Number = polyline.GetOrder(),
            LayerId = polyline.GetLayerId(),
            TerrainStateId = polyline.GetHeight(),
            LineColor = polyline.GetColor(),
            Polyline = SurfaceExtensions.ToMeshModel(polyline.GetStyle()),
            Width = polyline.Width,
            ShowNameAnnotation = polyline.IsActive(),
            TextColor = polyline.GetFontColor(),
            TextSize = polyline.GetAnnotationSize()
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// ShowAreaAnnotation takes its value from IsStrokeEnabled. The outline geometry comes from
    /// GetStrokeStyle and goes through ToSurfaceModel.
    /// </summary>
    public override void Visit(IStrokeStyleProvider polygon)
    {
        var serializable = new PolygonStyle
        {
            IsVisible = polygon.IsVisible,
            Descriptor = polygon.GetName(),
            Number = polygon.GetOrder(),
            LayerId = polygon.GetLayerId(),
            TerrainStateId = polygon.GetHeight(),
            LineColor = polygon.GetStrokeColor(),
            Polygon = SurfaceExtensions.ToSurfaceModel(polygon.GetStrokeStyle()),
            Width = polygon.Width,
            ShowNameAnnotation = polygon.IsActive(),
            ShowAreaAnnotation = polygon.IsStrokeEnabled(),
            TextColor = polygon.GetFontColor(),
            TextSize = polygon.GetAnnotationSize()
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// Copies the triangle-line and contour display settings directly as properties. Only the
    /// surface itself needs conversion through MeshExtensions.ToMesh.
    /// </summary>
    public override void Visit(IMarkerStyle tin)
    {
        var serializable = new TinEntity
        {
            IsVisible = tin.IsVisible,
            Descriptor = tin.GetName(),
            Number = tin.GetOrder(),
            LayerId = tin.GetLayerId(),
            TerrainStateId = tin.GetHeight(),
            TinLineColor = tin.TinLineColor,
            TinLineThickness = tin.TinLineThickness,
            ShowTin = tin.ShowSurfaceTin,
            ShowContours = tin.ShowSurfaceContours,
            ContourInterval = tin.ContourInterval,
            ContourLineColor = tin.ContourLineColor,
            TinGeometry = MeshExtensions.ToMesh(tin.Tin),
            ShowNameAnnotation = tin.IsActive(),
            TextColor = tin.GetFontColor(),
            TextSize = tin.GetAnnotationSize()
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// Unlike most overloads, this one copies no annotation text fields. Only the converted
    /// geometry, the read order and the modifier type are stored beyond the shared fields.
    /// </summary>
    public override void Visit(ITerrainSource measurement)
    {
        var serializable = new TinTerrainModifier2
        {
            IsVisible = measurement.IsVisible,
            Descriptor = measurement.GetName(),
            Number = measurement.GetOrder(),
            LayerId = measurement.GetLayerId(),
            TerrainStateId = measurement.GetHeight(),
            Geometry = MeshExtensions.ToMesh(measurement.GetTerrainSource()),
            ReadOrder = measurement.GetReadOrder(),
            Type = measurement.GetModifierType()
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// The geometry passes through GetGeometry, so a null source still yields a PathGraph whose
    /// Vertices is null. Offset is taken from GetTolerance.
    /// </summary>
    public override void Visit(IDocumentModel2 offset)
    {
        var serializable = new OffsetEntity
        {
            IsVisible = offset.IsVisible,
            Descriptor = offset.GetName(),
            Number = offset.GetOrder(),
            LayerId = offset.GetLayerId(),
            TerrainStateId = offset.GetHeight(),
            ReadOrder = offset.GetReadOrder(),
            Geometry = GetGeometry(offset.GetGeometry()),
            Offset = offset.GetTolerance()
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// The file name is taken from GetValidatedFileText. The clip polygon goes through GetGeometry,
    /// so it is never null on the entity even when the item has none.
    /// </summary>
    public override void Visit(IScalableItem image)
    {
        var serializable = new ClipItem
        {
            IsVisible = image.IsVisible,
            Descriptor = image.GetName(),
            Number = image.GetOrder(),
            LayerId = image.GetLayerId(),
            TerrainStateId = image.GetHeight(),
            ReadOrder = image.GetReadOrder(),
            FileFullName = image.GetValidatedFileText(),
            ClipPolygon = GetGeometry(image.GetClipPolygon()),
            OffsetZ = image.GetOffsetZ()
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// Mixes getters with the NoDataColor property. The clip polygon follows the same GetGeometry
    /// null rule as the other clipped entities.
    /// </summary>
    public override void Visit(IColorLayer raster)
    {
        var serializable = new RasterLayerSettings
        {
            IsVisible = raster.IsVisible,
            Descriptor = raster.GetName(),
            Number = raster.GetOrder(),
            LayerId = raster.GetLayerId(),
            TerrainStateId = raster.GetHeight(),
            ReadOrder = raster.GetReadOrder(),
            FileFullName = raster.GetValidatedFileText(),
            Transparency = raster.GetImageTransparency(),
            NoDataColor = raster.NoDataColor,
            NoDataTolerance = raster.GetNoDataTolerance(),
            ClipPolygon = GetGeometry(raster.GetClipPolygon()),
        };

        theObjects.Add(serializable);

    }

    /// <summary>
    /// Every kind-specific value is copied from a property without conversion. Polyline3D is
    /// assigned as it is, unlike the polyline overload, which converts its geometry.
    /// </summary>
    public override void Visit(AccountEvent text)
    {
        var serializable = new SlopeMeasurementAnnotation
        {
            IsVisible = text.IsVisible,
            Descriptor = text.GetName(),
            Number = text.GetOrder(),
            LayerId = text.GetLayerId(),
            TerrainStateId = text.GetHeight(),
            MeasurementType = text.MeasurementType,
            Polyline = text.Polyline3D,
            TextColor = text.AnnotationColor,
            TextSize = text.AnnotationSize,
            LineColor = text.LineColor,
            SlopeMeasurementStyle = text.SlopeMeasurementStyle
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// IsVisible is not set here, so PositionEntity keeps whatever default that property has. The
    /// pose is converted by SurfaceExtensions.ToPose.
    /// </summary>
    public override void Visit(PositionItem position)
    {
        var serializable = new PositionEntity
        {
            Descriptor = position.GetName(),
            Number = position.GetOrder(),
            LayerId = position.GetLayerId(),
            TerrainStateId = position.GetHeight(),
            Position = SurfaceExtensions.ToPose(position.Position)
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// Transparency is narrowed to float. Each record from GetRecords is converted with ToVolumeDto
    /// into a new list, so an item with no records stores an empty list.
    /// </summary>
    public override void Visit(ICompositeItem cutFill)
    {
        // The stored min/max cut and fill colours and the spot height spacing are read from the
        // item's getters of the same names (GetMinCutColor, GetMaxCutColor, GetMinFillColor,
        // GetMaxFillColor, GetSpotHeightSpacing), one for each saved field.
        var serializable = new CutFillEntity
        {
            IsVisible = cutFill.IsVisible,
            Descriptor = cutFill.GetName(),
            Number = cutFill.GetOrder(),
            LayerId = cutFill.GetLayerId(),
            TerrainStateId = cutFill.GetHeight(),
            ReadOrder = cutFill.GetReadOrder(),
            Transparency = (float)cutFill.GetTransparency(),
            MinCutColor = cutFill.GetMinCutColor(),
            MaxCutColor = cutFill.GetMaxCutColor(),
            MinCutDifference = cutFill.GetMinCutDifference(),
            MaxCutDifference = cutFill.GetMaxCutDifference(),
            MinFillColor = cutFill.GetMinFillColor(),
            MaxFillColor = cutFill.GetMaxFillColor(),
            MinFillDifference = cutFill.GetMinFillDifference(),
            MaxFillDifference = cutFill.GetMaxFillDifference(),
            ReferenceStateId = cutFill.GetReferenceStateId(),
            Volumes = cutFill.GetRecords().Select(eachResult => SurfaceExtensions.ToVolumeDto(eachResult)).ToList(),
            ShowNameAnnotation = cutFill.IsActive(),
            ShowVolumeAnnotation = cutFill.ShowsVolume(),
            ShowSpotHeightAnnotations = cutFill.ShowsSpotHeightAnnotations(),
            SpotHeightSpacing = cutFill.GetSpotHeightSpacing(),
            ClipPolygon = GetGeometry(cutFill.GetClipPolygon()),
            ReferenceTin = MeshExtensions.ToMesh(cutFill.GetSurface()),
            TextColor = cutFill.GetFontColor(),
            TextSize = cutFill.GetAnnotationSize()
        };

        theObjects.Add(serializable);
    }

    public override void Visit(IScopedItem cutFill)
    {
        // The clip polygon is read once so that the null test and the conversion below use the
        // same value.
        var clipPolygon = cutFill.GetClipPolygon();

        // Unlike GetGeometry, a missing clip polygon here leaves ClipPolygon null instead of an
        // empty PathGraph. A present one is converted with ToPolygonDto.
        var serializable = new VolumeEntity
        {
            IsVisible = cutFill.IsVisible,
            Descriptor = cutFill.GetName(),
            Number = cutFill.GetOrder(),
            LayerId = cutFill.GetLayerId(),
            TerrainStateId = cutFill.GetHeight(),
            Volumes = cutFill.GetRecords().Select(eachResult => SurfaceExtensions.ToVolumeDto(eachResult)).ToList(),
            ShowNameAnnotation = cutFill.IsActive(),
            ShowVolumeAnnotation = cutFill.ShowsVolume(),
            MaterialId = cutFill.GetOptionalIndex(),
            ReferenceTin = MeshExtensions.ToMesh(cutFill.GetSurface()),
            ClipPolygon = clipPolygon == null ? null : SurfaceExtensions.ToPolygonDto(clipPolygon),
            ReferenceStateId = cutFill.GetReferenceStateId(),
            TextColor = cutFill.GetFontColor(),
            TextSize = cutFill.GetAnnotationSize()
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// Has two outputs depending on SetPoints. Without stored points, the item becomes one
    /// PointSymbolStyle holding the list from GetLayers. With stored points, it becomes one
    /// PointSymbolStyle3 per stored location.
    /// </summary>
    public override void Visit(IPointSymbol points)
    {
        // IsFilled feeds ShowElevationAnnotation and IsOutlined feeds ShowXyAnnotation, in both
        // branches alike.
        if (thePoints == null)
        {
            var serializable = new PointSymbolStyle
            {
                IsVisible = points.IsVisible,
                Descriptor = points.GetName(),
                Number = points.GetOrder(),
                LayerId = points.GetLayerId(),
                TerrainStateId = points.GetHeight(),
                Points = points.GetLayers().ToList(),
                Symbol = points.GetShape(),
                SymbolColor = points.GetColor(),
                SymbolSize = points.GetSize(),
                ShowNameAnnotation = points.IsActive(),
                ShowElevationAnnotation = points.IsFilled(),
                ShowXyAnnotation = points.IsOutlined(),
                TextColor = points.GetFontColor(),
                TextSize = points.GetAnnotationSize()
            };

            theObjects.Add(serializable);
            // Returning here skips the per-point loop, which cannot run over a null collection.
            return;
        }

        // The item's own point list from GetLayers is not used on this path. For example, with
        // three stored points, one visit appends three entities that share name, order, layer and
        // style and differ only in Location.
        foreach (var eachPoint in thePoints)
        {
            var serializable = new PointSymbolStyle3
            {
                IsVisible = points.IsVisible,
                Descriptor = points.GetName(),
                Number = points.GetOrder(),
                LayerId = points.GetLayerId(),
                TerrainStateId = points.GetHeight(),
                Location = eachPoint,
                Symbol = points.GetShape(),
                SymbolColor = points.GetColor(),
                SymbolSize = points.GetSize(),
                ShowNameAnnotation = points.IsActive(),
                ShowElevationAnnotation = points.IsFilled(),
                ShowXyAnnotation = points.IsOutlined(),
                TextColor = points.GetFontColor(),
                TextSize = points.GetAnnotationSize()
            };

            theObjects.Add(serializable);
        }
    }

    /// <summary>
    /// Level is taken from GetWaterLevel. The clip polygon uses the GetGeometry rule, so it is
    /// never null on the entity.
    /// </summary>
    public override void Visit(AreaResult area)
    {
        var serializable = new ClipAreaEntity
        {
            IsVisible = area.IsVisible,
            Descriptor = area.GetName(),
            Number = area.GetOrder(),
            LayerId = area.GetLayerId(),
            TerrainStateId = area.GetHeight(),
            ClipPolygon = GetGeometry(area.GetClipPolygon()),
            Level = area.GetWaterLevel()
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// The profile line is converted from GetLayerKind by ToLineModel, and its colour comes from
    /// GetLayerColor.
    /// </summary>
    public override void Visit(IStyledLayer profileView)
    {
        var serializable = new ProfileEntity
        {
            Descriptor = profileView.GetName(),
            Number = profileView.GetOrder(),
            LayerId = profileView.GetLayerId(),
            TerrainStateId = profileView.GetHeight(),
            IsVisible = profileView.IsVisible,
            ProfileLine = SurfaceExtensions.ToLineModel(profileView.GetLayerKind()),
            LineColor = profileView.GetLayerColor(),
            ShowNameAnnotation = profileView.IsActive(),
            TextColor = profileView.GetFontColor(),
            TextSize = profileView.GetAnnotationSize()
        };

        theObjects.Add(serializable);
    }

    /// <summary>
    /// Always returns a new PathGraph and never null. For a null input, Vertices is null. Otherwise
    /// the points are converted by GeometryExtensions5.ToPointList and copied into a list.
    /// </summary>
    private static PathGraph GetGeometry(ReadOnlyPointList geom)
    {
        return new PathGraph
        {
            Vertices = geom != null ? GeometryExtensions5.ToPointList(geom).ToList() : null
        };
    }
}
