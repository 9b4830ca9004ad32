/*
 * Converts entity descriptions into items built by a factory, with one override per entity type.
 * Each handler reads the entity's fields and may replace its layer id with an optional override.
 * It passes the terrain state id through ConvertTiTerrainState, fills in annotation colour and
 * size defaults when a label is shown, converts the geometry through extension helpers, and then
 * calls one factory method. The factory's return value becomes the shared last result, and most
 * handlers add one to a counter when that value is null. The two raster handlers first resolve the
 * file name through an optional lookup and check it with the import service, and they report a
 * failed creation through the file service before counting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Engine.Domain.Navigation;

/// <summary>
/// Derives from ProjectOperationBase and overrides its per-entity Run methods. Each receives one
/// entity and returns a Task that completes synchronously, except in the two raster handlers, which
/// may await the file service after a failed creation.
/// </summary>
internal sealed class FeatureLayerVisitor : ProjectOperationBase
{
    /// <summary>
    /// Used only by the two raster handlers, which await its RenameAsync with a formatted message
    /// and caption when the factory returns null.
    /// </summary>
    private readonly IFileDialogService _fileService;
    /// <summary>
    /// Factory whose Create methods build every result. Each handler calls one of them, except
    /// RunFgvOperation, which calls none, and the raster handlers, which skip the call when the
    /// file check fails.
    /// </summary>
    private readonly IItemFactory _formatter;
    /// <summary>
    /// Consulted only to check raster file names: TryGetCode for clip items and TryGetDisplayName
    /// for raster layer settings. The out values are discarded, so only the boolean result matters.
    /// </summary>
    private readonly ICoordinateSystemFactory2 _imageImportService;
    /// <summary>
    /// Only its GetCount value is read, by ConvertTiTerrainState, to decide which terrain state id
    /// keeps its own value when an override is set.
    /// </summary>
    private readonly IEventStreamProvider _conversionMap;
    /// <summary>
    /// Maps raster file names from the entity to the names actually used. When null, the entity's
    /// name is used as is. When present, a name missing from it yields an empty name, and the
    /// raster is skipped.
    /// </summary>
    private readonly IDictionary<string, string> _rasterFileLookup;
    /// <summary>
    /// When set, replaces the layer id of every entity handled, through the ?? in each handler.
    /// </summary>
    private readonly int? _layerIdOverride;
    /// <summary>
    /// When set, replaces terrain state ids in ConvertTiTerrainState, except the id equal to the
    /// conversion map's count.
    /// </summary>
    private readonly int? _terrainStateIdOverride;
    /// <summary>
    /// Incremented when a factory call yields null, in the handlers that check for it. It is set to
    /// zero only in the constructor and never reset afterwards.
    /// </summary>
    private int _processedCount;
    /// <summary>
    /// Return value of the most recent factory call, or the null stored by RunIkhOperation when its
    /// mesh could not be built. Handlers that make no factory call leave it untouched.
    /// </summary>
    private IPropertyProvider _lastResult;
    /// <summary>
    /// Fallback colour for annotation text when a handler shows a label and the entity gives no
    /// text colour.
    /// </summary>
    private static readonly Color _defaultLabelColor = Colors.Yellow;
    /// <summary>
    /// Fallback line colour, used only by RunMklOperation when the entity's line colour is null.
    /// </summary>
    private static readonly Color _defaultGpsTrackColor = Colors.Yellow;

    /// <summary>
    /// Stores the collaborators and optional overrides as given, with no null checks, and starts
    /// the counter at zero. Pass a null lookup to use entity file names directly, and null
    /// overrides to keep each entity's own layer and terrain state ids.
    /// </summary>
    public FeatureLayerVisitor(IFileDialogService fileService,
                               IItemFactory formatter,
                               ICoordinateSystemFactory2 imageImportService,
                               IEventStreamProvider conversionMap,
                               IDictionary<string, string> rasterFileLookup,
                               int? layerIdOverride,
                               int? terrainStateIdOverride)
    {
        _fileService = fileService;
        _formatter = formatter;
        _imageImportService = imageImportService;
        _conversionMap = conversionMap;
        _rasterFileLookup = rasterFileLookup;
        _layerIdOverride = layerIdOverride;
        _terrainStateIdOverride = terrainStateIdOverride;

        SetProcessedCount(0);
    }

    /// <summary>
    /// Number of null factory results counted so far by the handlers that check for them.
    /// </summary>
    public int GetProcessedCount()
    {
        return _processedCount;
    }

    private void SetProcessedCount(int value)
    {
        _processedCount = value;
    }

    /// <summary>
    /// Whatever the last handler that set it stored; this may be null.
    /// </summary>
    public IPropertyProvider GetLastResult()
    {
        return _lastResult;
    }

    /// <summary>
    /// The only writer of the last result. Each building handler calls it once per run.
    /// </summary>
    private void SetLastResult(IPropertyProvider value)
    {
        _lastResult = value;
    }

    /// <summary>
    /// Builds a point style through CreatePointStyle, counts a null result and returns a completed
    /// task.
    /// </summary>
    public override Task RunLkaOperation(PointSymbolStyle3 aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        // The override takes precedence: override 4 with entity layer 9 gives 4, and no override
        // gives 9. Every handler below uses the same rule.
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        // Each handler that builds an item routes its terrain state id through this method, so the
        // override rule applies uniformly.
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var isVisible = aggregatorSchema.IsVisible;
        var location = aggregatorSchema.Location;
        var symbol = aggregatorSchema.Symbol;
        var symbolSize = aggregatorSchema.SymbolSize;
        var symbolColor = aggregatorSchema.SymbolColor;
        var showName = aggregatorSchema.ShowNameAnnotation;
        var showXy = aggregatorSchema.ShowXyAnnotation;
        var showElevation = aggregatorSchema.ShowElevationAnnotation;
        // When a name or elevation label is shown, a missing text colour becomes yellow. Otherwise
        // the entity's colour, possibly null, passes through. The XY flag plays no part in this
        // choice.
        var annotationColor = showName || showElevation ? (aggregatorSchema.TextColor ?? _defaultLabelColor): aggregatorSchema.TextColor;
        // Same rule for text size: a name or elevation label with no size gets TextSize.Normal. In
        // every other case the entity's size passes through unchanged, so a size given without a
        // label is kept.
        var annotationTextSize = (showName || showElevation) && !aggregatorSchema.TextSize.HasValue ? TextSize.Normal : aggregatorSchema.TextSize;

        // The factory result replaces the previous last result even when it is null, which the
        // check below relies on.
        SetLastResult(_formatter.CreatePointStyle(descriptor,
                                                  number,
                                                  layerId,
                                                  terrainStateId,
                                                  isVisible,
                                                  location,
                                                  symbol,
                                                  symbolSize,
                                                  symbolColor,
                                                  showName,
                                                  showElevation,
                                                  showXy,
                                                  annotationColor,
                                                  annotationTextSize));

        // A null result means the factory did not create the item. The counter records it, and the
        // handler still completes normally.
        if (GetLastResult() == null)
        {
            var count = GetProcessedCount();
            SetProcessedCount(count + 1);  // just keep track
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds a line style through CreateLineStyle. The factory receives the geometry returned by
    /// GeometryExtensions4.MakeValidRing, not the raw vertices.
    /// </summary>
    public override Task RunJxsOperation(PolylineStyle aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var isVisible = aggregatorSchema.IsVisible;
        var polyline = GeometryExtensions4.MakeValidRing(aggregatorSchema.Polyline.Vertices);
        var width = aggregatorSchema.Width;
        var color = aggregatorSchema.LineColor;
        var showName = aggregatorSchema.ShowNameAnnotation;
        // The annotation defaults depend on the name flag alone here. For example,
        // ShowNameAnnotation true with TextColor and TextSize null gives yellow and
        // TextSize.Normal, while false passes both nulls through.
        var annotationColor = showName ? (aggregatorSchema.TextColor ?? _defaultLabelColor) : aggregatorSchema.TextColor;
        var annotationTextSize = showName && !aggregatorSchema.TextSize.HasValue ? TextSize.Normal : aggregatorSchema.TextSize;

        SetLastResult(_formatter.CreateLineStyle(descriptor,
                                                 number,
                                                 layerId,
                                                 terrainStateId,
                                                 isVisible,
                                                 polyline,
                                                 width,
                                                 color,
                                                 showName,
                                                 annotationColor,
                                                 annotationTextSize));

        if (GetLastResult() == null)
        {
            var count = GetProcessedCount();
            SetProcessedCount(count + 1);  // just keep track
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds through CreateExtendedLineStyle from a ring made by GeometryExtensions5.BuildRing.
    /// ShowAreaAnnotation is passed along but, unlike the name flag, does not trigger the colour
    /// and size defaults.
    /// </summary>
    public override Task RunGhiOperation(PolygonStyle aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var isVisible = aggregatorSchema.IsVisible;
        var polygon = GeometryExtensions5.BuildRing(aggregatorSchema.Polygon.Vertices);
        var width = aggregatorSchema.Width;
        var color = aggregatorSchema.LineColor;
        var showName = aggregatorSchema.ShowNameAnnotation;
        var showArea = aggregatorSchema.ShowAreaAnnotation;
        var annotationColor = showName ? (aggregatorSchema.TextColor ?? _defaultLabelColor) : aggregatorSchema.TextColor;
        var annotationTextSize = showName && !aggregatorSchema.TextSize.HasValue ? TextSize.Normal : aggregatorSchema.TextSize;

        SetLastResult(_formatter.CreateExtendedLineStyle(descriptor,
                                                         number,
                                                         layerId,
                                                         terrainStateId,
                                                         isVisible,
                                                         polygon,
                                                         width,
                                                         color,
                                                         showName,
                                                         showArea,
                                                         annotationColor,
                                                         annotationTextSize));

        if (GetLastResult() == null)
        {
            var count = GetProcessedCount();
            SetProcessedCount(count + 1);  // just keep track
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds the mesh first. The entity's other fields are read and CreateTextStyle is called only
    /// when that mesh exists.
    /// </summary>
    public override Task RunIkhOperation(TinEntity aggregatorSchema)
    {
        // MeshExtensions.CreateMesh combines the vertices and triangles. Its null return is the
        // only case in which this handler skips the factory call.
        var tin = MeshExtensions.CreateMesh(aggregatorSchema.TinGeometry.Vertices, aggregatorSchema.TinGeometry.Triangles);

        // A null mesh sets the last result to null so that the check below counts it. Without
        // this, the previous handler's result would still be seen.
        if (tin == null)
            SetLastResult(null);
        else
        {
            var descriptor = aggregatorSchema.Descriptor;
            var number = aggregatorSchema.Number;
            var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
            var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
            var isVisible = aggregatorSchema.IsVisible;
            // TriangulationMesh.Create wraps the mesh built above, not the raw entity geometry.
            var geometry = TriangulationMesh.Create(tin);
            var tinLineColor = aggregatorSchema.TinLineColor;
            var contourLineColor = aggregatorSchema.ContourLineColor;
            var tinLineThickness = aggregatorSchema.TinLineThickness;
            var showTin = aggregatorSchema.ShowTin;
            var showContours = aggregatorSchema.ShowContours;
            var contourInterval = aggregatorSchema.ContourInterval;
            var showName = aggregatorSchema.ShowNameAnnotation;
            var annotationColor = showName ? (aggregatorSchema.TextColor ?? _defaultLabelColor) : aggregatorSchema.TextColor;
            var annotationTextSize = showName && !aggregatorSchema.TextSize.HasValue ? TextSize.Normal : aggregatorSchema.TextSize;

            SetLastResult(_formatter.CreateTextStyle(descriptor,
                                                     number,
                                                     layerId,
                                                     terrainStateId,
                                                     isVisible,
                                                     geometry,
                                                     tinLineColor,
                                                     tinLineThickness,
                                                     showTin,
                                                     showContours,
                                                     contourLineColor,
                                                     contourInterval,
                                                     showName,
                                                     annotationColor,
                                                     annotationTextSize));
        }

        // Counts both a failed mesh and a null factory result, since both leave the last result
        // null.
        if (GetLastResult() == null)
        {
            var count = GetProcessedCount();
            SetProcessedCount(count + 1);  // just keep track
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Contour styles are ignored: there is no factory call and no counter change, and the last
    /// result keeps whatever the previous handler stored.
    /// </summary>
    public override Task RunFgvOperation(ContourStyle aggregatorSchema)
    {
        // do nothing
        return Task.CompletedTask;
    }

    /// <summary>
    /// Async because a failure is reported through the file service before it is counted. The flow
    /// is: resolve the file name, check it with TryGetCode, build through CreateNumericLabel, and
    /// on null await the report and count.
    /// </summary>
    public override async Task RunHrjOperation(ClipItem aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var isVisible = aggregatorSchema.IsVisible;
        var readOrder = aggregatorSchema.ReadOrder;
        // A missing clip polygon stays null and is passed on as null. Otherwise its vertices are
        // built with GeometryExtensions5.BuildPolygon.
        var clipPolygon = aggregatorSchema.ClipPolygon == null ? null : GeometryExtensions5.BuildPolygon(aggregatorSchema.ClipPolygon.Vertices);
        // Starts empty so that a name absent from the lookup falls through to the empty-name test
        // below.
        var fullName = string.Empty;

        // Name resolution example: with a lookup mapping a.tif to b.tif, a.tif resolves to b.tif
        // and c.tif stays empty. With no lookup, both keep their own names.
        if (_rasterFileLookup == null)
            fullName = aggregatorSchema.FileFullName;
        else
        {
            if (_rasterFileLookup.ContainsKey(aggregatorSchema.FileFullName))
                fullName = _rasterFileLookup[aggregatorSchema.FileFullName];
        }

        // An empty name or a failed TryGetCode skips creation entirely. Nothing is reported, the
        // counter is not touched, and the last result is left as it was.
        if (!string.IsNullOrEmpty(fullName) && _imageImportService.TryGetCode(fullName, out _))
        {
            // The resolved name, not the entity's original name, goes into the raster descriptor.
            var rasterDescriptor = new TextFlag(fullName, true);

            SetLastResult(_formatter.CreateNumericLabel(descriptor,
                                                        number,
                                                        layerId,
                                                        terrainStateId,
                                                        isVisible,
                                                        rasterDescriptor,
                                                        readOrder,
                                                        clipPolygon,
                                                        aggregatorSchema.OffsetZ));

            // Only a null factory result after a passed file check is reported through the file
            // service and counted.
            if (GetLastResult() == null)
            {
                // The message resource is formatted with Environment.NewLine as its argument. The
                // awaited call finishes before the counter changes.
                var message = string.Format(DorveTo.Core.Resources.L10N.Biz.ImportExportResources.CouldNotImportRasterMessage, Environment.NewLine);
                await _fileService.RenameAsync(message, DorveTo.Core.Resources.L10N.Biz.ImportExportResources.CouldNotImportRasterCaption);

                var count = GetProcessedCount();
                SetProcessedCount(count + 1);  // just keep track
            }
        }
    }

    /// <summary>
    /// Follows the same steps as RunHrjOperation for raster layer settings. It checks the name with
    /// TryGetDisplayName instead and passes transparency, no-data colour and no-data tolerance to
    /// CreateFloatLabel.
    /// </summary>
    public override async Task RunFsyOperation(RasterLayerSettings aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var isVisible = aggregatorSchema.IsVisible;
        var fullName = aggregatorSchema.FileFullName;
        var readOrder = aggregatorSchema.ReadOrder;
        var transparency = aggregatorSchema.Transparency;
        var noDataColor = aggregatorSchema.NoDataColor;
        var noDataTolerance = aggregatorSchema.NoDataTolerance;
        var clipPolygon = aggregatorSchema.ClipPolygon == null ? null : GeometryExtensions5.BuildPolygon(aggregatorSchema.ClipPolygon.Vertices);
        // Stays empty when the lookup exists but lacks the entity's name, which makes the check
        // below skip creation.
        var actualFullName = string.Empty;

        if (_rasterFileLookup == null)
            actualFullName = fullName;
        else
        {
            if (_rasterFileLookup.ContainsKey(fullName))
                actualFullName = _rasterFileLookup[fullName];
        }

        // Skipping here leaves the counter and the last result unchanged and reports nothing.
        if (!string.IsNullOrEmpty(actualFullName) && _imageImportService.TryGetDisplayName(actualFullName, out _))
        {
            var infoDescriptor = new TextFlag(actualFullName, true);

            SetLastResult(_formatter.CreateFloatLabel(descriptor,
                                                      number,
                                                      layerId,
                                                      terrainStateId,
                                                      isVisible,
                                                      infoDescriptor,
                                                      readOrder,
                                                      transparency,
                                                      noDataColor,
                                                      noDataTolerance,
                                                      clipPolygon));

            // Uses the same report-then-count sequence and the same resources as the clip item
            // handler.
            if (GetLastResult() == null)
            {
                var message = string.Format(DorveTo.Core.Resources.L10N.Biz.ImportExportResources.CouldNotImportRasterMessage, Environment.NewLine);
                await _fileService.RenameAsync(message, DorveTo.Core.Resources.L10N.Biz.ImportExportResources.CouldNotImportRasterCaption);

                var count = GetProcessedCount();
                SetProcessedCount(count + 1);  // just keep track
            }
        }
    }

    /// <summary>
    /// Builds a terrain modifier from the entity's geometry, wrapped directly by
    /// TriangulationMesh.Create, with its read order and type, then counts a null factory result.
    /// </summary>
    public override Task RunFuuOperation(TinTerrainModifier2 aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var isVisible = aggregatorSchema.IsVisible;
        var geometry = TriangulationMesh.Create(aggregatorSchema.Geometry);
        var readOrder = aggregatorSchema.ReadOrder;
        var modifierType = aggregatorSchema.Type;

        SetLastResult(_formatter.CreateTerrainModifier(descriptor,
                                                       number,
                                                       layerId,
                                                       terrainStateId,
                                                       isVisible,
                                                       geometry,
                                                       readOrder,
                                                       modifierType));

        if (GetLastResult() == null)
        {
            var count = GetProcessedCount();
            SetProcessedCount(count + 1);  // just keep track
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds through CreateDocumentModel from a polygon made of the geometry's vertices, plus the
    /// read order and offset, counting a null result.
    /// </summary>
    public override Task RunKddOperation(OffsetEntity aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var isVisible = aggregatorSchema.IsVisible;
        var polygon = GeometryExtensions5.BuildPolygon(aggregatorSchema.Geometry.Vertices);
        var readOrder = aggregatorSchema.ReadOrder;
        var offset = aggregatorSchema.Offset;

        SetLastResult(_formatter.CreateDocumentModel(descriptor,
                                                  number,
                                                  layerId,
                                                  terrainStateId,
                                                  isVisible,
                                                  polygon,
                                                  readOrder,
                                                  offset));

        if (GetLastResult() == null)
        {
            var count = GetProcessedCount();
            SetProcessedCount(count + 1);  // just keep track
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Unlike the other label handlers, this one applies text colour, text size and line colour
    /// defaults regardless of any flag, so the factory never receives null for those three. The
    /// polyline is passed through without conversion.
    /// </summary>
    public override Task RunMklOperation(SlopeMeasurementAnnotation aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var isVisible = aggregatorSchema.IsVisible;
        var polyline = aggregatorSchema.Polyline;
        var measurementType = aggregatorSchema.MeasurementType;
        var annotationColor = aggregatorSchema.TextColor ?? _defaultLabelColor;
        var annotationTextSize = aggregatorSchema.TextSize ?? TextSize.Normal;
        var lineColor = aggregatorSchema.LineColor ?? _defaultGpsTrackColor;
        var slopeMeasureStyle = aggregatorSchema.SlopeMeasurementStyle;

        SetLastResult(_formatter.CreateSlopeLabel(descriptor,
                                                  number,
                                                  layerId,
                                                  terrainStateId,
                                                  isVisible,
                                                  polyline,
                                                  annotationColor,
                                                  annotationTextSize,
                                                  lineColor,
                                                  slopeMeasureStyle,
                                                  measurementType));

        if (GetLastResult() == null)
        {
            var count = GetProcessedCount();
            SetProcessedCount(count + 1);  // just keep track
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Passes only the identifying fields and a position converted by SurfaceExtensions.ToPosition.
    /// Visibility is not read here.
    /// </summary>
    public override Task RunFqmOperation(PositionEntity aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var position = SurfaceExtensions.ToPosition(aggregatorSchema.Position);

        SetLastResult(_formatter.CreatePositionLabel(descriptor,
                                                     number,
                                                     layerId,
                                                     terrainStateId,
                                                     position));

        if (GetLastResult() == null)
        {
            var count = GetProcessedCount();
            SetProcessedCount(count + 1);  // just keep track
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds a cut/fill item through CreateContourLabel from colour and difference ranges,
    /// converted volume states, an optional clip polygon and an optional reference mesh. A null
    /// result is counted.
    /// </summary>
    public override Task RunGmrOperation(CutFillEntity aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var isVisible = aggregatorSchema.IsVisible;
        var readOrder = aggregatorSchema.ReadOrder;
        var transparency = aggregatorSchema.Transparency;
        // Here the clip polygon object itself is converted by SurfaceExtensions.ToPolygon, rather
        // than its vertices by GeometryExtensions5.
        var clipPolygon = aggregatorSchema.ClipPolygon == null ? null : SurfaceExtensions.ToPolygon(aggregatorSchema.ClipPolygon);
        var minCutColor = aggregatorSchema.MinCutColor;
        var maxCutColor = aggregatorSchema.MaxCutColor;
        var minCutDifference = aggregatorSchema.MinCutDifference;
        var maxCutDifference = aggregatorSchema.MaxCutDifference;
        var minFillColor = aggregatorSchema.MinFillColor;
        var maxFillColor = aggregatorSchema.MaxFillColor;
        var minFillDifference = aggregatorSchema.MinFillDifference;
        var maxFillDifference = aggregatorSchema.MaxFillDifference;
        // ToList materialises the converted volumes once, so the factory receives a list rather
        // than a deferred query.
        var cutFillVolumes = aggregatorSchema.Volumes.Select(v => SurfaceExtensions.ToVolumeState(v)).ToList();
        var showName = aggregatorSchema.ShowNameAnnotation;
        var showCutFillVolumes = aggregatorSchema.ShowVolumeAnnotation;
        var showSpotHeights = aggregatorSchema.ShowSpotHeightAnnotations;
        // A missing reference TIN is passed as null; otherwise it is wrapped by
        // TriangulationMesh.Create.
        var referenceTin = aggregatorSchema.ReferenceTin == null ? null : TriangulationMesh.Create(aggregatorSchema.ReferenceTin);
        // Any of the three label flags triggers the colour default. For example, only
        // ShowSpotHeightAnnotations true with no text colour still gives yellow.
        var annotationColor = (showName || showCutFillVolumes || showSpotHeights) ? (aggregatorSchema.TextColor ?? _defaultLabelColor): aggregatorSchema.TextColor;
        // The size rule uses ?? instead of a HasValue test, with the same effect: a shown label
        // with no size gets TextSize.Normal.
        var annotationTextSize = (showName || showCutFillVolumes || showSpotHeights) ? (aggregatorSchema.TextSize ?? TextSize.Normal): aggregatorSchema.TextSize;

        SetLastResult(_formatter.CreateContourLabel(descriptor,
                                                    number,
                                                    layerId,
                                                    terrainStateId,
                                                    isVisible,
                                                    readOrder,
                                                    clipPolygon,
                                                    transparency,
                                                    minCutColor,
                                                    maxCutColor,
                                                    minCutDifference,
                                                    maxCutDifference,
                                                    minFillColor,
                                                    maxFillColor,
                                                    minFillDifference,
                                                    maxFillDifference,
                                                    cutFillVolumes,
                                                    showName,
                                                    showCutFillVolumes,
                                                    showSpotHeights,
                                                    aggregatorSchema.ReferenceStateId,
                                                    referenceTin,
                                                    annotationColor,
                                                    annotationTextSize,
                                                    aggregatorSchema.SpotHeightSpacing));

        if (GetLastResult() == null)
        {
            var count = GetProcessedCount();
            SetProcessedCount(count + 1);  // just keep track
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Follows the same pattern as RunGmrOperation for volume entities, building through
    /// CreateContourSet with a material id and counting a null result.
    /// </summary>
    public override Task RunLzyOperation(VolumeEntity aggregatorSchema)
    {
        var descriptor = aggregatorSchema.Descriptor;
        var number = aggregatorSchema.Number;
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var isVisible = aggregatorSchema.IsVisible;
        var materialId = aggregatorSchema.MaterialId;
        // Volumes are converted and materialised the same way as in the cut/fill handler.
        var cutFillVolumes = aggregatorSchema.Volumes.Select(v => SurfaceExtensions.ToVolumeState(v)).ToList();
        var showName = aggregatorSchema.ShowNameAnnotation;
        var showCutFillVolumes = aggregatorSchema.ShowVolumeAnnotation;
        var referenceTin = aggregatorSchema.ReferenceTin == null ? null : TriangulationMesh.Create(aggregatorSchema.ReferenceTin);
        var clipPolygon = aggregatorSchema.ClipPolygon == null ? null : SurfaceExtensions.ToPolygon(aggregatorSchema.ClipPolygon);
        // Here only the name and volume flags trigger the defaults, and size uses the same ?? form
        // as the cut/fill handler.
        var annotationColor = (showName || showCutFillVolumes) ? (aggregatorSchema.TextColor ?? _defaultLabelColor): aggregatorSchema.TextColor;
        var annotationTextSize = (showName || showCutFillVolumes) ? (aggregatorSchema.TextSize ?? TextSize.Normal): aggregatorSchema.TextSize;

        SetLastResult(_formatter.CreateContourSet(descriptor,
                                                  number,
                                                  layerId,
                                                  terrainStateId,
                                                  isVisible,
                                                  materialId,
                                                  cutFillVolumes,
                                                  showName,
                                                  showCutFillVolumes,
                                                  referenceTin,
                                                  clipPolygon,
                                                  aggregatorSchema.ReferenceStateId,
                                                  annotationColor,
                                                  annotationTextSize));

        if (GetLastResult() == null)
        {
            var count = GetProcessedCount();
            SetProcessedCount(count + 1);  // just keep track
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds a point set through CreatePointSet. A null result is stored but not counted, unlike
    /// the handlers above.
    /// </summary>
    public override Task RunFuvOperation(PointSymbolStyle aggregatorSchema)
    {
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        // This local only merges the two flags to decide the defaults. The factory still receives
        // ShowNameAnnotation and ShowElevationAnnotation separately, and the XY flag is not
        // included.
        var showElevation = aggregatorSchema.ShowElevationAnnotation || aggregatorSchema.ShowNameAnnotation;
        var annotationColor = showElevation ? (aggregatorSchema.TextColor ?? _defaultLabelColor): aggregatorSchema.TextColor;
        var annotationTextSize = showElevation && !aggregatorSchema.TextSize.HasValue ? TextSize.Normal : aggregatorSchema.TextSize;

        SetLastResult(_formatter.CreatePointSet(aggregatorSchema.Descriptor,
                                                aggregatorSchema.Number,
                                                layerId,
                                                terrainStateId,
                                                aggregatorSchema.IsVisible,
                                                aggregatorSchema.Symbol,
                                                aggregatorSchema.SymbolSize,
                                                aggregatorSchema.SymbolColor,
                                                aggregatorSchema.ShowNameAnnotation,
                                                aggregatorSchema.ShowElevationAnnotation,
                                                aggregatorSchema.ShowXyAnnotation,
                                                aggregatorSchema.Points,
                                                annotationColor,
                                                annotationTextSize));

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds through CreateDistanceLabel from the entity's level and clip polygon. The polygon's
    /// vertices are read without a null test, so a null ClipPolygon throws. A null result is not
    /// counted.
    /// </summary>
    public override Task RunMhlOperation(ClipAreaEntity aggregatorSchema)
    {
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var clipPolygon = GeometryExtensions5.BuildPolygon(aggregatorSchema.ClipPolygon.Vertices);

        SetLastResult(_formatter.CreateDistanceLabel(aggregatorSchema.Descriptor,
                                                     aggregatorSchema.Number,
                                                     layerId,
                                                     terrainStateId,
                                                     aggregatorSchema.IsVisible,
                                                     aggregatorSchema.Level,
                                                     clipPolygon));

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds through CreateColorLabel. A missing profile line becomes a null polyline, and any
    /// other line goes through MakeValidPath. A null result is not counted.
    /// </summary>
    public override Task RunFjzOperation(ProfileEntity aggregatorSchema)
    {
        var layerId = _layerIdOverride ?? aggregatorSchema.LayerId;
        var terrainStateId = ConvertTiTerrainState(aggregatorSchema.TerrainStateId);
        var polyline = aggregatorSchema.ProfileLine == null ? null : GeometryExtensions4.MakeValidPath(aggregatorSchema.ProfileLine.Vertices);
        var showName = aggregatorSchema.ShowNameAnnotation;
        var annotationColor = showName ? (aggregatorSchema.TextColor ?? _defaultLabelColor) : aggregatorSchema.TextColor;
        var annotationTextSize = showName && !aggregatorSchema.TextSize.HasValue ? TextSize.Normal : aggregatorSchema.TextSize;

        SetLastResult(_formatter.CreateColorLabel(aggregatorSchema.Descriptor,
                                                  aggregatorSchema.Number,
                                                  layerId,
                                                  terrainStateId,
                                                  aggregatorSchema.IsVisible,
                                                  polyline,
                                                  aggregatorSchema.LineColor,
                                                  showName,
                                                  annotationColor,
                                                  annotationTextSize));

        return Task.CompletedTask;
    }

    /// <summary>
    /// Applies the terrain state override. With override 7 and GetCount returning 3, id 1 becomes 7
    /// and id 3 stays 3. With no override, every id is returned unchanged.
    /// </summary>
    private int ConvertTiTerrainState(int terrainStateId)
    {
        // The short-circuit && means GetCount is read only when an override exists.
        if (_terrainStateIdOverride.HasValue && (terrainStateId != _conversionMap.GetCount()))
            return _terrainStateIdOverride.Value;

        return terrainStateId;
    }
}
