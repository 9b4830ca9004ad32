using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class SurveyImporter : IItemRepository2
{
    private readonly ICoordinateSystemService coordinateSystemService;
    private readonly IMessageFactory messageFactory;
    private readonly DataSourceBase dataSource;
    private readonly IShapeSource shapeSource;
    private readonly ICultureProvider cultureProvider;
    private readonly IPagedSource pagedSource;
    private readonly IShapeFactory shapeFactory;
    private readonly IDrawingImporter drawingImporter;
    private readonly IStringValidator stringValidator;
    private readonly IFileDialogService fileDialogService;
    private readonly IListSelection listSelection;
    private readonly IProgressDialogService progressDialogService;
    private readonly ICoordinateSystemService targetCoordinateSystemService;
    private readonly IItemFactory itemFactory;
    private readonly ICoordinateSystemSink coordinateSystemSink;
    private readonly IObservableList observableList;
    private readonly FileLoaderBase fileLoader;
    private readonly DefaultStyles defaultStyles;
    private readonly IHorizontalSystemProvider horizontalSystemProvider;
    private readonly IEventStreamProvider eventStreamProvider;
    private readonly IToastPresenter toastPresenter;
    private readonly IRemoteGateway remoteGateway;

    public SurveyImporter(
        ICoordinateSystemService coordinateSystemService,
        IMessageFactory messageFactory,
        DataSourceBase dataSource,
        IShapeSource shapeSource,
        ICultureProvider cultureProvider,
        IPagedSource pagedSource,
        IShapeFactory shapeFactory,
        IDrawingImporter drawingImporter,
        IStringValidator stringValidator,
        IFileDialogService fileDialogService,
        IListSelection listSelection,
        IProgressDialogService progressDialogService,
        ICoordinateSystemService targetCoordinateSystemService,
        IItemFactory itemFactory,
        ICoordinateSystemSink coordinateSystemSink,
        IObservableList observableList,
        FileLoaderBase fileLoader,
        DefaultStyles defaultStyles,
        IHorizontalSystemProvider horizontalSystemProvider,
        IEventStreamProvider eventStreamProvider,
        IToastPresenter toastPresenter,
        IRemoteGateway remoteGateway)
    {
        this.coordinateSystemService = coordinateSystemService;
        this.messageFactory = messageFactory;
        this.dataSource = dataSource;
        this.shapeSource = shapeSource;
        this.cultureProvider = cultureProvider;
        this.pagedSource = pagedSource;
        this.shapeFactory = shapeFactory;
        this.drawingImporter = drawingImporter;
        this.stringValidator = stringValidator;
        this.fileDialogService = fileDialogService;
        this.listSelection = listSelection;
        this.progressDialogService = progressDialogService;
        this.targetCoordinateSystemService = targetCoordinateSystemService;
        this.itemFactory = itemFactory;
        this.coordinateSystemSink = coordinateSystemSink;
        this.observableList = observableList;
        this.fileLoader = fileLoader;
        this.defaultStyles = defaultStyles;
        this.horizontalSystemProvider = horizontalSystemProvider;
        this.eventStreamProvider = eventStreamProvider;
        this.toastPresenter = toastPresenter;
        this.remoteGateway = remoteGateway;
    }

    /// <summary>
    /// Reads every file in order, with list notifications held back until the end. A null result
    /// means the user declined to choose a coordinate system. In that case all results are
    /// discarded, including those of files already read.
    /// </summary>
    async Task<List<ImportResult>> IItemRepository2.LoadItemsAsync(List<string> paths)
    {
        var results = new List<ImportResult>();
        using (observableList.DeferChanges())
        {
            for (int index = 0; index < paths.Count; index++)
            {
                string path = paths[index];
                ImportResult result = await ImportFileAsync(path);
                if (result == null)
                {
                    return new List<ImportResult>();
                }

                results.Add(result);
            }
        }

        return results;
    }

    /// <summary>
    /// Returns null only when the project has no coordinate system and the user declines to choose
    /// one. Read errors and empty files are reported and still return a result, so the remaining
    /// files keep loading.
    /// </summary>
    private async Task<ImportResult> ImportFileAsync(string path)
    {
        ImportResult result;
        try
        {
            result = Import(path);
        }
        catch (Exception exception)
        {
            var wrapped = new Exception(string.Concat(StringResolver.ResolveString(-1973153108), path, StringResolver.ResolveString(-1973091463)), exception);
            ExceptionReporter.LogException(wrapped, false);
            ValidationMessage message = ValidationMessage.CreateErrorMessage(exception);
            message.DisplayCaption = ImportExportResources.CouldNotImportFileCaption;
            message.DisplayMessage = string.Format(ImportExportResources.CouldNotImportFileUnexpectedErrorMessage, Path.GetFileName(path));
            result = new ImportResult(new List<DrawableItem>(), message);
        }

        if (result.ValidationMessage != null && result.ValidationMessage.Level == Validationlevel.Error)
        {
            await fileDialogService.RenameAsync(result.ValidationMessage.DisplayMessage, result.ValidationMessage.DisplayCaption);
            return result;
        }

        if (result.GetItems().Count == 0)
        {
            await fileDialogService.RenameAsync(string.Format(ImportExportResources.CannotExtractItemsMessage, path), ImportExportResources.CannotExtractItemsCaption);
            return result;
        }

        bool isLocalProject = horizontalSystemProvider.GetHorizontalSystem()?.Type == HorizontalCoordinateSystemType.Local;
        HorizontalCoordinateSystem detectedSystem = null;
        // Only the first item that carries a coordinate system decides the detected system. Later
        // items are not compared with it.
        foreach (DrawableItem item in result.GetItems())
        {
            if (item.GetCoordinateSystem() == null)
            {
                continue;
            }

            // Geographic data cannot go into a local project. The toast is shown and the result is
            // returned without setting any system.
            if (isLocalProject && item.GetCoordinateSystem().HorizontalCs.Type == HorizontalCoordinateSystemType.Geographic)
            {
                await toastPresenter.ShowToastAsync(ToastNotificationType.Failure, string.Format(MessageResources.ImportGeoToLocal_FailToast, StringResolver.ResolveString(-1973090293)));
                return result;
            }

            detectedSystem = coordinateSystemService.WithParameters(item.GetCoordinateSystem().HorizontalCs, item.GetReferencePoint());
            break;
        }

        // When no item names a system, the default horizontal system is assigned to every item,
        // but only if all item bounds and their union pass the range check. The first item's
        // reference point anchors it.
        if (detectedSystem == null && HasValidExtent(result))
        {
            Point2D referencePoint = result.GetItems()[0].GetReferencePoint();
            CompoundCoordinateSystem defaultSystem = CoordinateSystemFacade.WithEllipsoidalHeight(coordinateSystemService.GetDefaultHorizontalSystem());
            foreach (DrawableItem item in result.GetItems())
            {
                item.AssignCoordinateSystem(defaultSystem);
            }

            detectedSystem = coordinateSystemService.WithParameters(defaultSystem.HorizontalCs, referencePoint);
        }

        // A detected or chosen system is stored only when the project has none yet. An existing
        // project system is never replaced here.
        if (horizontalSystemProvider.GetHorizontalSystem() == null)
        {
            if (detectedSystem != null)
            {
                coordinateSystemSink.SetCoordinateSystem2(detectedSystem);
            }
            else
            {
                List<HorizontalCoordinateSystem> candidates = coordinateSystemService.GetAllHorizontalSystems().ToList();
                var settings = new CoordinateSettings(null, candidates, false, null);
                CoordinateImportResult selection = await remoteGateway.ConfigureImportCoordinateSettingsForm(settings);
                if (selection.GetSelectedCoordinateSystem() != null)
                {
                    coordinateSystemSink.SetCoordinateSystem2(selection.GetSelectedCoordinateSystem());
                }
                else if (selection.ManuallySelectedMeasurementSystem.HasValue)
                {
                    HorizontalCoordinateSystem manualSystem = coordinateSystemService.GetDefaultHorizontalSystemFor(selection.ManuallySelectedMeasurementSystem.Value);
                    coordinateSystemSink.SetCoordinateSystem2(manualSystem);
                }
                else
                {
                    return null;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Imports the results file by file inside one progress dialog. Each file owns an equal share
    /// of the bar. Within a file, the first 20% covers reprojection and the rest is divided evenly
    /// among the items. For example, with 4 files and 8 items, the third file starts at 0.5,
    /// reaches 0.55 after reprojection, and then advances 0.025 per item.
    /// </summary>
    async Task IItemRepository2.InsertItemsAsync(List<ImportResult> results)
    {
        var context = new ImportContext();
        context.Progress = await progressDialogService.LoadAdditionalContent(ImportExportResources.ImportProgressViewCaption, ImportExportResources.ImportProgressViewCancelCaption);
        context.StepShare = 1d / results.Count;
        using (context.Progress)
        {
            try
            {
                for (int index = 0; index < results.Count; index++)
                {
                    var reprojection = new ReprojectionContext();
                    reprojection.Context = context;
                    ImportResult result = results[index];
                    reprojection.Offset = reprojection.Context.StepShare * index;
                    using (IMeasurementSource source = pagedSource.GetItemAt(null, 100))
                    {
                        List<DrawableItem> items;
                        try
                        {
                            items = PrepareItems(result, source);
                        }
                        catch (ExportException exception)
                        {
                            await toastPresenter.ShowToastAsync(
                                ToastNotificationType.Failure,
                                string.Format(
                                    MessageResources.ReprojectionNotSuccessful_WarningMessage,
                                    CoordinateSystemFacade.GetName(exception.GetDetails().GetCoordinateSystem()),
                                    CoordinateSystemFacade.GetName(exception.GetDetails().GetDefaultCoordinateSystem())));
                            // A failed reprojection ends the whole run, so files after this one
                            // are not imported.
                            return;
                        }

                        double reprojectionShare = 0.2;
                        await reprojection.ReportProgressAsync(reprojectionShare);
                        double perItemShare = (1d - reprojectionShare) / items.Count;
                        using (observableList.DeferChanges())
                        {
                            // The layer map is built from the items after splitting and meshing,
                            // so layers of generated features are included.
                            Dictionary<string, int> layers = BuildLayerMap(items.ToList());
                            var visitor = new ImportVisitor(layers, shapeFactory, itemFactory, defaultStyles, eventStreamProvider);
                            int processed = 1;
                            foreach (DrawableItem item in items)
                            {
                                item.Accept(visitor);
                                await reprojection.ReportProgressAsync(reprojectionShare + processed * perItemShare);
                                processed++;
                            }

                            if (visitor.GetImportedCount() > 0)
                            {
                                await fileDialogService.RenameAsync(ImportExportResources.SomeItemsOutOfTerrainMessage, ImportExportResources.ObjectsOutOfTerrainCaption);
                            }
                        }
                    }
                }
            }
            catch (Exception exception) when (exception is TaskCanceledException || exception is OperationCanceledException)
            {
            }
        }
    }

    /// <summary>
    /// Chooses a reader by file extension, compared in lower case. Path.GetExtension returns null
    /// only for a null path. A path without an extension reaches the final unsupported result.
    /// </summary>
    private ImportResult Import(string path)
    {
        string extension = Path.GetExtension(path);
        var unsupported = new ImportResult(
            new List<DrawableItem>(),
            new ValidationMessage(StringResolver.ResolveString(-1973044459), ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty));
        if (extension == null)
        {
            return unsupported;
        }

        string normalized = extension.ToLower();
        if (normalized == StringResolver.ResolveString(-1973044466) || normalized == StringResolver.ResolveString(-1973044357))
        {
            return messageFactory.Import(path);
        }

        if (normalized == StringResolver.ResolveString(-1973044038))
        {
            ImportResult result = shapeSource.Import(path, coordinateSystemService.ResolveHorizontalSystem);
            // Since && binds tighter than ||, the second reader is tried either when the first
            // reports this specific error code or when it returns no items.
            if (result.ValidationMessage != null && result.ValidationMessage.ErrorCode == StringResolver.ResolveString(-1973044920) || result.GetItems().Count == 0)
            {
                result = dataSource.Import(path, coordinateSystemService.ResolveHorizontalSystem);
            }

            return result;
        }

        if (normalized == StringResolver.ResolveString(-1973153195) || normalized == StringResolver.ResolveString(-1973153192))
        {
            return drawingImporter.Import(path, coordinateSystemService.ResolveHorizontalSystem);
        }

        if (normalized == StringResolver.ResolveString(-1973043981))
        {
            return fileLoader.Import(path, coordinateSystemService.ResolveHorizontalSystem);
        }

        if (normalized == StringResolver.ResolveString(-1973153169))
        {
            return stringValidator.Import(path, coordinateSystemService.ResolveHorizontalSystem);
        }

        return unsupported;
    }

    /// <summary>
    /// The order matters. Reprojection comes first so that meshing and splitting work in project
    /// coordinates. Meshing runs before splitting, so the triangle test sees each polyline as read
    /// from the file.
    /// </summary>
    private List<DrawableItem> PrepareItems(ImportResult result, IMeasurementSource source)
    {
        List<DrawableItem> transformed = Transform(result.GetItems().ToList(), source);
        List<DrawableItem> meshed = BuildMeshes(transformed);
        return SplitPolylines(meshed);
    }

    private List<DrawableItem> Transform(List<DrawableItem> items, IMeasurementSource source)
    {
        var transformed = new List<DrawableItem>();
        var transformer = new CoordinateTransformer(source, targetCoordinateSystemService, CoordinateSystemFacade.WithEllipsoidalHeight(horizontalSystemProvider.GetHorizontalSystem()));
        foreach (DrawableItem item in items)
        {
            item.Accept(transformer);
            if (transformer.GetCurrentGeometry() != null)
            {
                transformed.Add(transformer.GetCurrentGeometry());
            }
        }

        return transformed;
    }

    private List<DrawableItem> SplitPolylines(List<DrawableItem> items)
    {
        var split = new List<DrawableItem>();
        for (int index = 0; index < items.Count; index++)
        {
            var polyline = items[index] as Polyline3DFeature;
            if (polyline == null)
            {
                split.Add(items[index]);
                continue;
            }

            // One source polyline can yield several open and closed parts. Each part becomes its
            // own feature with the source's name, id, layer and style.
            var (openParts, closedParts) = GeometryExtensions4.SplitPath(polyline.GetPoints());
            var parts = new List<List<Vector32>>();
            foreach (ItemList part in openParts)
            {
                parts.Add(part.ToList());
            }

            foreach (ItemSequence part in closedParts)
            {
                parts.Add(GeometryExtensions5.ToClosedRing(part).ToList());
            }

            foreach (List<Vector32> points in parts)
            {
                split.Add(new Polyline3DFeature(polyline.GetTitle(), polyline.GetEpsgCode(), polyline.GetDescription(), polyline.GetCoordinateSystem(), polyline.GetColor(), polyline.GetLineThickness(), points));
            }
        }

        return split;
    }

    /// <summary>
    /// Collects closed three-corner polylines and merges them, per layer, into connected meshes.
    /// Existing meshes are split into their connected polygons. Everything else passes through
    /// unchanged. Triangles lose their own name and id, and each merged result takes its coordinate
    /// system, style and properties from the first triangle of its layer.
    /// </summary>
    private List<DrawableItem> BuildMeshes(List<DrawableItem> items)
    {
        var triangles = new List<Polyline3DFeature>();
        var output = new List<DrawableItem>();
        foreach (DrawableItem item in items)
        {
            bool isTriangle = false;
            var polyline = item as Polyline3DFeature;
            // A closed triangle needs at least four points with the last equal to the first (A, B,
            // C, A). It also needs BuildRing to reduce it to exactly three corners.
            if (polyline != null
                && polyline.GetPoints().Count >= 4
                && polyline.GetPoints().First() == polyline.GetPoints().Last()
                && GeometryExtensions5.BuildRing(polyline.GetPoints())?.Count == 3)
            {
                isTriangle = true;
            }

            if (isTriangle)
            {
                triangles.Add(polyline);
                continue;
            }

            var mesh = item as MeshShape;
            if (mesh == null)
            {
                output.Add(item);
                continue;
            }

            foreach (Surface2 surface in TopologyOptimizer.BuildPolygons(TriangulationMesh.Create(mesh.GetMesh())))
            {
                IndexedMesh part = MeshExtensions.ToMesh(surface);
                output.Add(new MeshShape(mesh.GetTitle(), mesh.GetEpsgCode(), mesh.GetDescription(), mesh.GetCoordinateSystem(), mesh.GetColor(), mesh.GetLineThickness(), part));
            }
        }

        var trianglesByLayer = new Dictionary<string, List<Polyline3DFeature>>();
        foreach (Polyline3DFeature triangle in triangles)
        {
            // Triangle layers are used as dictionary keys, so a null layer here throws
            // ArgumentNullException.
            if (!trianglesByLayer.ContainsKey(triangle.GetDescription()))
            {
                trianglesByLayer.Add(triangle.GetDescription(), new List<Polyline3DFeature>());
            }

            trianglesByLayer[triangle.GetDescription()].Add(triangle);
        }

        foreach (KeyValuePair<string, List<Polyline3DFeature>> group in trianglesByLayer)
        {
            string layer = group.Key;
            Polyline3DFeature template = group.Value[0];
            List<Triangle> faces = group.Value.Select(triangle => new Triangle(GeometryExtensions5.BuildRing(triangle.GetPoints()))).ToList();
            foreach (Surface2 surface in MeshExtensions.SplitIntoConnectedMeshes(RemoveVerticalTriangles(faces)))
            {
                // A surface whose GetLines returns a single entry is written back as separate
                // closed triangle polylines rather than as a mesh.
                if (surface.GetLines().Count == 1)
                {
                    foreach (Triangle face in MeshExtensions.GetFaceTriangles(surface))
                    {
                        var ring = new List<Vector32> { face.GetA(), face.GetB(), face.GetC(), face.GetA() };
                        output.Add(new Polyline3DFeature(string.Empty, null, layer, template.GetCoordinateSystem(), template.GetColor(), template.GetLineThickness(), ring));
                    }

                    continue;
                }

                output.Add(new MeshShape(string.Empty, null, layer, template.GetCoordinateSystem(), template.GetColor(), template.GetLineThickness(), MeshExtensions.ToMesh(surface)));
            }
        }

        return output;
    }

    private static List<Triangle> RemoveVerticalTriangles(List<Triangle> triangles)
    {
        if (triangles.Count == 0)
        {
            return triangles;
        }

        triangles = triangles.Where(IsNonVertical).ToList();
        return triangles;
    }

    /// <summary>
    /// Rejects triangles that cannot add a usable face to a surface. These are triangles with
    /// repeated corners, triangles whose normal cannot be normalised (collinear corners), and
    /// triangles standing vertically.
    /// </summary>
    private static bool IsNonVertical(Triangle triangle)
    {
        Vector32 first = triangle.GetA();
        Vector32 second = triangle.GetB();
        Vector32 third = triangle.GetC();
        if (first == second || first == third || second == third)
        {
            return false;
        }

        Vector33 firstEdge = GeometryHelper.VectorBetween(triangle.GetA(), triangle.GetB());
        Vector33 secondEdge = GeometryHelper.VectorBetween(triangle.GetA(), triangle.GetC());
        Direction3D? normal = VectorExtensions2.TryToUnitVector(VectorExtensions2.Cross(firstEdge, secondEdge));
        if (!normal.HasValue)
        {
            return false;
        }

        var up = new Vector33(0d, 0d, 1d);
        Angle angle = VectorExtensions2.AngularDistance(normal.Value, up);
        double degrees = angle.ToDegrees();
        // A normal at 90° to the vertical axis means the triangle lies in a vertical plane. The
        // tolerance is ±0.000001°, so a triangle tilted slightly away from vertical is kept.
        if (degrees <= 90.000001 && degrees >= 89.999999)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Maps layer names to list indices. Selected entries come first by name, so two selected
    /// entries with the same name make Add throw. The empty name, a reserved name and the localised
    /// no-layer name for every culture map to -1. Remaining item layers are looked up by name.
    /// </summary>
    private Dictionary<string, int> BuildLayerMap(IReadOnlyCollection<DrawableItem> items)
    {
        var layers = new Dictionary<string, int>();
        foreach (int index in listSelection.GetSelectedIndices())
        {
            // An index of -1 marks no entry and is skipped.
            if (index == -1)
            {
                continue;
            }

            string name = listSelection.GetNameAt(index);
            layers.Add(name, index);
        }

        if (!layers.ContainsKey(string.Empty))
        {
            layers.Add(string.Empty, -1);
        }

        if (!layers.ContainsKey(StringResolver.ResolveString(-1973328239)))
        {
            layers.Add(StringResolver.ResolveString(-1973328239), -1);
        }

        foreach (CultureInfo culture in cultureProvider.AvailableAppCultures)
        {
            string noLayer = StringResources.ResourceManager.GetString(StringResolver.ResolveString(-1973153159), culture);
            if (!layers.ContainsKey(noLayer))
            {
                layers.Add(noLayer, -1);
            }
        }

        foreach (string layer in items.Select(item => item.GetLayer()).Distinct().ToList())
        {
            if (layer != null && !layers.ContainsKey(layer))
            {
                int index = listSelection.IndexOfName(layer);
                layers.Add(layer, index);
            }
        }

        return layers;
    }

    /// <summary>
    /// Fails as soon as one item's bounds are out of range. Otherwise it checks the union of all
    /// bounds as well.
    /// </summary>
    private bool HasValidExtent(ImportResult result)
    {
        Rectangle2 extent = null;
        foreach (DrawableItem item in result.GetItems())
        {
            Rectangle2 bounds = item.GetBounds();
            if (!CoordinateChecks.IsWithinBounds(bounds))
            {
                return false;
            }

            if (extent == null)
            {
                extent = bounds;
            }
            else
            {
                extent = GeometryExtensions.UnionWith(extent, new[] { bounds });
            }
        }

        return CoordinateChecks.IsWithinBounds(extent);
    }

    internal static Dictionary<double, double> BuildSnapMap(IEnumerable<double> values)
    {
        List<double> sorted = values.Distinct().ToList();
        sorted.Sort();
        var snapMap = new Dictionary<double, double>();
        double anchor = sorted[0];
        for (int index = 1; index < sorted.Count; index++)
        {
            double value = sorted[index];
            // The gap is measured from the anchor, not from the previous value, so a run spans
            // less than 0.0001 in total.
            if (value - anchor < 0.0001)
            {
                snapMap.Add(value, anchor);
            }
            else
            {
                anchor = value;
            }
        }

        return snapMap;
    }

    /// <summary>
    /// Values missing from a map are kept as they are, so only the values that were snapped change.
    /// </summary>
    private static Vector32 SnapVertex(Vector32 vertex, ref SnapMaps maps)
    {
        double x = maps.XMap.ContainsKey(vertex.X) ? maps.XMap[vertex.X] : vertex.X;
        double y = maps.YMap.ContainsKey(vertex.Y) ? maps.YMap[vertex.Y] : vertex.Y;
        double z = maps.ZMap.ContainsKey(vertex.Z) ? maps.ZMap[vertex.Z] : vertex.Z;
        return new Vector32(x, y, z);
    }

    private sealed class ImportContext
    {
        public double StepShare;

        public IProgressReporter Progress;
    }

    private sealed class ReprojectionContext
    {
        public double Offset;

        public ImportContext Context;

        internal async Task ReportProgressAsync(double fraction)
        {
            // Maps a fraction of the current file onto the overall bar: offset plus fraction times
            // the file's share.
            double progress = Offset + fraction * Context.StepShare;
            await Context.Progress.OnStartAsync().Invoke(progress);
        }
    }

    private struct SnapMaps
    {
        public Dictionary<double, double> XMap;

        public Dictionary<double, double> YMap;

        public Dictionary<double, double> ZMap;
    }
}
