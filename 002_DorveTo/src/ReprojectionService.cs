/*
 * Reprojects the open survey project from the current horizontal coordinate system into a target
 * system. ReprojectAsync builds a transformation session between the two systems with ellipsoidal
 * heights. It refuses with a message when the document has an extent and the tolerance check
 * fails. Otherwise it rewrites the session project's WKT, home position and every collected
 * terrain layer through a nested visitor that moves coordinates and converts lengths between the
 * systems' default units. It then hides the view, resets, runs the workflow step with list
 * notifications deferred, clears the list, and shows the view again only when an extent exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources.L10N.Biz;

/// <summary>
/// ReprojectAsync is implemented explicitly, so callers can only reach it through
/// IReprojectionService.
/// </summary>
internal sealed class ReprojectionService : IReprojectionService
{
    private readonly IVisibility visibility;
    private readonly IDocumentModel documentModel;
    private readonly IFileDialogService fileDialogService;
    private readonly IObservableList observableList;
    private readonly IHorizontalSystemSource horizontalSystemSource;
    private readonly ICoordinateSystemSink coordinateSystemSink;
    private readonly IProjectStorageState storageState;
    private readonly ICoordinateSystemService coordinateSystemService;
    private readonly IWorkflowRunner workflowRunner;
    private readonly IResettable3 resettable;
    private readonly IHorizontalSystemProvider horizontalSystemProvider;

    public ReprojectionService(
        IVisibility visibility,
        IDocumentModel documentModel,
        IFileDialogService fileDialogService,
        IObservableList observableList,
        IHorizontalSystemSource horizontalSystemSource,
        ICoordinateSystemSink coordinateSystemSink,
        IProjectStorageState storageState,
        ICoordinateSystemService coordinateSystemService,
        IWorkflowRunner workflowRunner,
        IResettable3 resettable,
        IHorizontalSystemProvider horizontalSystemProvider)
    {
        this.visibility = visibility;
        this.documentModel = documentModel;
        this.fileDialogService = fileDialogService;
        this.observableList = observableList;
        this.horizontalSystemSource = horizontalSystemSource;
        this.coordinateSystemSink = coordinateSystemSink;
        this.storageState = storageState;
        this.coordinateSystemService = coordinateSystemService;
        this.workflowRunner = workflowRunner;
        this.resettable = resettable;
        this.horizontalSystemProvider = horizontalSystemProvider;
    }

    async Task IReprojectionService.ReprojectAsync(HorizontalCoordinateSystem target)
    {
        // The current system comes from the provider, while the tolerance check reads the document
        // system from the separate source field.
        HorizontalCoordinateSystem current = horizontalSystemProvider.GetHorizontalSystem();
        // When current and target compare equal, nothing is transformed, hidden or reset.
        if (current == target)
        {
            return;
        }

        // Both sides get ellipsoidal heights before the session is built, and a null system passes
        // null through the ?. operator. The using block disposes the session only after the
        // workflow step, so every conversion happens while it is alive.
        using (IMeasurementSession transformation = coordinateSystemService.CreateTransformationBetween(
            current?.WithEllipsoidalHeight(),
            target?.WithEllipsoidalHeight()))
        {
            // Either value is null when its coordinate system is null or has no measurement
            // system. CreateReprojectedProject then leaves lengths unchanged.
            MeasurementSystem? sourceSystem = current?.MeasurementSystem;
            MeasurementSystem? targetSystem = target?.MeasurementSystem;

            // Only a document with an extent can be refused, because an empty document skips the
            // tolerance test entirely.
            if (documentModel.HasExtent() && !IsWithinTolerance(current, target))
            {
                // The refusal passes the not-allowed message and caption, then returns before the
                // project, view or list are touched.
                await fileDialogService.CopyFileAsync(
                    GeneralProjectFunctionsResources.ReprojectionNotAllowedMessage,
                    GeneralProjectFunctionsResources.ReprojectionNotAllowedCaption);
                return;
            }

            // A null target yields an empty WKT string on the project.
            SurveyProject project = CreateReprojectedProject(transformation, target?.Wkt ?? string.Empty, sourceSystem, targetSystem);
            // Hide and Reset run only after the project has been fully converted, so a refused
            // request leaves the view as it was.
            visibility.Hide();
            resettable.Reset();

            // Change notifications raised while the step runs are batched until the deferral is
            // disposed. The progress callback ignores all its arguments.
            using (observableList.DeferChanges())
            {
                await workflowRunner.TryRunStepAsync(
                    project,
                    storageState.GetLocation(),
                    (total, processed, finished, step, steps) => Task.CompletedTask);
            }

            // The list is cleared after the deferral ends. The view is shown again only if the
            // document still has an extent.
            observableList.Clear();
            if (documentModel.HasExtent())
            {
                visibility.Show();
            }
        }
    }

    /// <summary>
    /// A null or Local system on either side counts as within tolerance, so the reprojection
    /// proceeds without any extent check.
    /// </summary>
    private bool IsWithinTolerance(HorizontalCoordinateSystem source, HorizontalCoordinateSystem target)
    {
        if (source == null || target == null
            || source.Type == HorizontalCoordinateSystemType.Local
            || target.Type == HorizontalCoordinateSystemType.Local)
        {
            return true;
        }

        // The document extent from GetOptions is reduced to a footprint for the service check.
        Envelope extent = documentModel.GetOptions();
        HorizontalCoordinateSystem documentSystem = horizontalSystemSource.GetHorizontalSystem();

        double tolerance;
        // The document tolerance is in meters. When the document system has a measurement system,
        // the tolerance is converted into that system's default length unit; for example, 0.01 m
        // becomes about 0.0328 if that unit is the foot.
        if (!documentSystem.MeasurementSystem.HasValue)
        {
            tolerance = documentModel.ToleranceMeters();
        }
        else
        {
            tolerance = MeasurementSystemHelper.ConvertTo(
                LengthUnit.Meter,
                MeasurementSystemFacade.DefaultLengthUnit(documentSystem.MeasurementSystem.Value),
                documentModel.ToleranceMeters());
        }

        // The same ellipsoidal-height forms used to build the transformation are compared here.
        return coordinateSystemService.IsWithinTolerance(
            source?.WithEllipsoidalHeight(),
            target?.WithEllipsoidalHeight(),
            GeometryExtensions.Footprint(extent),
            tolerance);
    }

    /// <summary>
    /// Mutates the session project in place and returns it. When the transformation is unavailable,
    /// only the WKT is updated and no geometry or length is changed.
    /// </summary>
    private SurveyProject CreateReprojectedProject(IMeasurementSession transformation, string wkt, MeasurementSystem? sourceSystem, MeasurementSystem? targetSystem)
    {
        SurveyProject project = workflowRunner.GetSession();
        project.DataWkt = wkt;
        if (!transformation.IsAvailable())
        {
            return project;
        }

        Func<double, double> convertLength;
        // Lengths are converted only when both systems are known, and otherwise the identity keeps
        // values. For example, with a meter source and a foot target, an offset of 2 becomes about
        // 6.56.
        if (sourceSystem.HasValue && targetSystem.HasValue)
        {
            LengthUnit sourceUnit = MeasurementSystemFacade.DefaultLengthUnit(sourceSystem.Value);
            LengthUnit targetUnit = MeasurementSystemFacade.DefaultLengthUnit(targetSystem.Value);
            convertLength = value => MeasurementSystemHelper.ConvertTo(sourceUnit, targetUnit, value);
        }
        else
        {
            convertLength = value => value;
        }

        // A project without a home position skips this step.
        if (project.HomePosition != null)
        {
            project.HomePosition.Location = transformation.Convert(project.HomePosition.Location);
        }

        IReadOnlyList<TerrainLayerBase> layers = OperationPlanner.CollectLayers(project);
        GeometryTransformVisitor visitor = new GeometryTransformVisitor(convertLength, transformation);
        foreach (TerrainLayerBase layer in layers)
        {
            // Each update is blocked on with Wait, so layers are processed one after another on
            // the calling thread, and a failure surfaces as an AggregateException.
            layer.UpdateAsync(visitor).Wait();
        }

        return project;
    }

    /// <summary>
    /// Visitor run over each layer. Coordinates go through the transformation and are stored in new
    /// containers, while scalar distances and heights go through convertLength. Every handler
    /// finishes synchronously and returns a completed task.
    /// </summary>
    private sealed class GeometryTransformVisitor : ProjectOperationBase
    {
        private readonly Func<double, double> convertLength;
        private readonly IMeasurementSession transformation;

        public GeometryTransformVisitor(Func<double, double> convertLength, IMeasurementSession transformation)
        {
            this.convertLength = convertLength;
            this.transformation = transformation;
        }

        public override Task RunLkaOperation(PointSymbolStyle3 style)
        {
            Vector32 location = transformation.Convert(style.Location);
            style.Location = location;
            return Task.CompletedTask;
        }

        public override Task RunJxsOperation(PolylineStyle style)
        {
            IReadOnlyList<Vector32> vertices = transformation.Convert(style.Polyline.Vertices);
            // A new VertexHolder replaces the old one instead of editing its vertex list in place.
            style.Polyline = new VertexHolder { Vertices = vertices.ToList() };
            return Task.CompletedTask;
        }

        public override Task RunGhiOperation(PolygonStyle style)
        {
            IReadOnlyList<Vector32> vertices = transformation.Convert(style.Polygon.Vertices);
            style.Polygon = new VertexHolder { Vertices = vertices.ToList() };
            return Task.CompletedTask;
        }

        public override Task RunIkhOperation(TinEntity tin)
        {
            IEnumerable<Vector32> vertices = transformation.Convert(tin.TinGeometry.Vertices);
            // Triangle indices are reused, which requires Convert to return the vertices in the
            // same order and count.
            tin.TinGeometry = new IndexedMesh(vertices.ToList(), tin.TinGeometry.Triangles);
            return Task.CompletedTask;
        }

        public override Task RunFgvOperation(ContourStyle style)
        {
            // Each contour line is converted on its own, so the split into separate lines is kept.
            List<VertexHolder> contourLines = new List<VertexHolder>();
            foreach (VertexHolder line in style.ContourLines)
            {
                VertexHolder converted = new VertexHolder { Vertices = transformation.Convert(line.Vertices).ToList() };
                contourLines.Add(converted);
            }
            style.ContourLines = contourLines;
            return Task.CompletedTask;
        }

        public override Task RunFuuOperation(TinTerrainModifier2 modifier)
        {
            IEnumerable<Vector32> vertices = transformation.Convert(modifier.Geometry.Vertices);
            // As with the TIN, the triangle list is carried over unchanged and only the vertices
            // are moved.
            modifier.Geometry = new IndexedMesh(vertices.ToList(), modifier.Geometry.Triangles);
            return Task.CompletedTask;
        }

        public override Task RunKddOperation(OffsetEntity offset)
        {
            // The offset is a distance and gets unit-converted, while its path vertices are
            // transformed as coordinates.
            offset.Offset = convertLength(offset.Offset);
            List<Point2D> vertices = transformation.Convert(offset.Geometry.Vertices).ToList();
            offset.Geometry = new PathGraph { Vertices = vertices };
            return Task.CompletedTask;
        }

        public override Task RunHrjOperation(ClipItem clip)
        {
            // OffsetZ is converted even when there is no clip polygon, and a missing polygon or
            // vertex list is left as it was.
            clip.OffsetZ = convertLength(clip.OffsetZ);
            if (clip.ClipPolygon?.Vertices != null)
            {
                List<Point2D> vertices = transformation.Convert(clip.ClipPolygon.Vertices).ToList();
                clip.ClipPolygon = new PathGraph { Vertices = vertices };
            }
            return Task.CompletedTask;
        }

        public override Task RunFsyOperation(RasterLayerSettings settings)
        {
            // A null clip polygon or vertex list is left untouched.
            if (settings.ClipPolygon?.Vertices != null)
            {
                List<Point2D> vertices = transformation.Convert(settings.ClipPolygon.Vertices).ToList();
                settings.ClipPolygon = new PathGraph { Vertices = vertices };
            }
            return Task.CompletedTask;
        }

        public override Task RunMklOperation(SlopeMeasurementAnnotation annotation)
        {
            ItemList polyline = new ItemList(transformation.Convert(annotation.Polyline));
            annotation.Polyline = polyline;
            return Task.CompletedTask;
        }

        public override Task RunFqmOperation(PositionEntity position)
        {
            Vector32 location = transformation.Convert(position.Position.Location);
            position.Position.Location = location;
            return Task.CompletedTask;
        }

        public override Task RunGmrOperation(CutFillEntity cutFill)
        {
            // Every stored volume record is flagged dirty before the geometry moves. The clip
            // polygon and the reference surface are transformed only when present, and the surface
            // keeps its triangles.
            foreach (CutFillRecord volume in cutFill.Volumes)
            {
                volume.IsDirty = true;
            }
            if (cutFill.ClipPolygon?.Vertices != null)
            {
                List<Point2D> vertices = transformation.Convert(cutFill.ClipPolygon.Vertices).ToList();
                cutFill.ClipPolygon = new PathGraph { Vertices = vertices };
            }
            if (cutFill.ReferenceTin != null)
            {
                List<Vector32> vertices = transformation.Convert(cutFill.ReferenceTin.Vertices).ToList();
                cutFill.ReferenceTin = new IndexedMesh(vertices, cutFill.ReferenceTin.Triangles);
            }
            return Task.CompletedTask;
        }

        public override Task RunLzyOperation(VolumeEntity volumeEntity)
        {
            // Handled like the cut-fill case: records are flagged dirty, then the optional clip
            // polygon and reference surface are transformed.
            foreach (CutFillRecord volume in volumeEntity.Volumes)
            {
                volume.IsDirty = true;
            }
            if (volumeEntity.ClipPolygon?.Vertices != null)
            {
                List<Point2D> vertices = transformation.Convert(volumeEntity.ClipPolygon.Vertices).ToList();
                volumeEntity.ClipPolygon = new PathGraph { Vertices = vertices };
            }
            if (volumeEntity.ReferenceTin != null)
            {
                List<Vector32> vertices = transformation.Convert(volumeEntity.ReferenceTin.Vertices).ToList();
                volumeEntity.ReferenceTin = new IndexedMesh(vertices, volumeEntity.ReferenceTin.Triangles);
            }
            return Task.CompletedTask;
        }

        public override Task RunFuvOperation(PointSymbolStyle style)
        {
            // Each point is converted on its own, and the list is replaced with a new one.
            style.Points = style.Points.Select(point => transformation.Convert(point)).ToList();
            return Task.CompletedTask;
        }

        public override Task RunFjzOperation(ProfileEntity profile)
        {
            // The profile line is transformed into a new container. A null line or vertex list
            // gives a container with null vertices.
            profile.ProfileLine = new VertexContainer { Vertices = profile.ProfileLine?.Vertices == null ? null : transformation.Convert(profile.ProfileLine.Vertices).ToList() };
            return Task.CompletedTask;
        }

        public override Task RunMhlOperation(ClipAreaEntity clipArea)
        {
            // The clip polygon is transformed, while the level is converted into the target unit.
            clipArea.ClipPolygon = new PathGraph { Vertices = clipArea.ClipPolygon?.Vertices == null ? null : transformation.Convert(clipArea.ClipPolygon.Vertices).ToList() };
            clipArea.Level = convertLength(clipArea.Level);
            return Task.CompletedTask;
        }
    }
}
