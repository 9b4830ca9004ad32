/// <summary>
/// Implements GizmoFactory by turning coordinate inputs into drawable objects through
/// VectorExtensions and handing each object to one of the injected services. Every creation method
/// follows the same order: lock the root from modelDataService.GetSyncRoot(), convert coordinates,
/// construct the object, register it, call logUndoOperationService.NotifyChanged(), and return the
/// object. CreateArrow and CreateDimension first build triangle index buffers outside the lock and
/// lock only for construction and registration. The dependencies are assigned once in the
/// constructor and never replaced.
/// </summary>
internal sealed class GeometryFactory
	: GizmoFactory
{
	private readonly IStreamSerializer stylingService;

	private readonly ISnapshotSource layerService;

	/// <summary>
	/// Used only for its sync root, which every creation method locks, so construction,
	/// registration and notification run serialized with any other code locking that root.
	/// </summary>
	private readonly ExecutionContext modelDataService;

	private readonly IControlBindings environmentService;

	private readonly IListenerRegistry terrainTileBoundaryService;

	private readonly IGridCellInfo pointsOfInterestStylingFactoryService;

	/// <summary>
	/// Notified after each object is registered and before it is returned, while the lock is still
	/// held.
	/// </summary>
	private readonly ChangeNotifier logUndoOperationService;

	private readonly IEventSubscriber2 polygonMeshStylingService;

	private readonly IHandlerCommands polygonMeshWithCutoutsStylingService;

	private readonly IDragHandler linkCollectionStylingService;

	private readonly IItemDispatcher planarPolyBoundaryStylingService;

	private readonly IWorkQueue planarPolyStylingService;

	private readonly JbcHandlerType planarPolyLabelStylingService;

	private readonly IRenderer polyLabelStylingService;

	private readonly EtdHandlerType strokedPolyLabelStylingService;

	/// <summary>
	/// Stores each dependency without null checks, so a null only surfaces when a method that uses
	/// it runs.
	/// </summary>
	public GeometryFactory(IStreamSerializer stylingService, ISnapshotSource layerService, ExecutionContext modelDataService, IControlBindings environmentService, IListenerRegistry terrainTileBoundaryService, IGridCellInfo pointsOfInterestStylingFactoryService, ChangeNotifier logUndoOperationService, IEventSubscriber2 polygonMeshStylingService, IHandlerCommands polygonMeshWithCutoutsStylingService, IDragHandler linkCollectionStylingService, IItemDispatcher planarPolyBoundaryStylingService, IWorkQueue planarPolyStylingService, JbcHandlerType planarPolyLabelStylingService, IRenderer polyLabelStylingService, EtdHandlerType strokedPolyLabelStylingService)
	{
		this.stylingService = stylingService;
		this.layerService = layerService;
		this.modelDataService = modelDataService;
		this.environmentService = environmentService;
		this.terrainTileBoundaryService = terrainTileBoundaryService;
		this.pointsOfInterestStylingFactoryService = pointsOfInterestStylingFactoryService;
		this.logUndoOperationService = logUndoOperationService;
		this.polygonMeshStylingService = polygonMeshStylingService;
		this.polygonMeshWithCutoutsStylingService = polygonMeshWithCutoutsStylingService;
		this.linkCollectionStylingService = linkCollectionStylingService;
		this.planarPolyBoundaryStylingService = planarPolyBoundaryStylingService;
		this.planarPolyStylingService = planarPolyStylingService;
		this.planarPolyLabelStylingService = planarPolyLabelStylingService;
		this.polyLabelStylingService = polyLabelStylingService;
		this.strokedPolyLabelStylingService = strokedPolyLabelStylingService;
	}

	#region GizmoFactory Members

	/// <summary>
	/// Builds a terrain frame from elevation samples and blob data and flags whether its box lies
	/// outside the current snapshot's default pen facets. elevation and content are cast through
	/// object to TerrainSamples and CachedBlobContent, so any other implementation throws
	/// InvalidCastException.
	/// </summary>
	IdleMessage GizmoFactory.CreateTerrainTile(Vector32 origin, Vector33 extent, int frameId, ElevationResult elevation, BlobContentBase content)
	{
		lock (modelDataService.GetSyncRoot())
		{
			TerrainSamples samples = (TerrainSamples)(object)elevation;
			CachedBlobContent blob = (CachedBlobContent)(object)content;
			TetraFacets facets = layerService.GetSnapshot().GetDefaultPen();
			Vector34 position = VectorExtensions.ToFloatVector(origin);
			Vector34 size = VectorExtensions.ToFloatVector(extent);
			// The vertical range is scaled by tile height: with position.Y 10, size.Y 4,
			// GetHeightScale 0.25 and GetBaseHeight 0.75, minimum.Y is 11 and maximum.Y is 13,
			// while X and Z run from position to position plus size.
			Vector34 minimum = new Vector34(position.X, position.Y + samples.GetHeightScale() * size.Y, position.Z);
			Vector34 maximum = new Vector34(position.X + size.X, position.Y + samples.GetBaseHeight() * size.Y, position.Z + size.Z);
			// The Envelope receives X, Z, Y order, so the Z axis is passed second and the vertical
			// axis third.
			Envelope envelope = new Envelope(minimum.X, minimum.Z, minimum.Y, maximum.X, maximum.Z, maximum.Y);
			// True when the envelope is not within the facets' bounds; passed to CreateFrame as
			// its last argument.
			bool outside = !GeometryExtensions2.IsWithinBounds(facets, envelope);

			IdleMessage result = polyLabelStylingService.CreateFrame(frameId, samples.GetXSamples(), blob.GetData(), samples.GetYSamples(), samples.GetZSamples(), minimum, maximum, size, position, outside);

			logUndoOperationService.NotifyChanged();

			return result;
		}
	}

	/// <summary>
	/// Converts each point of pointList to a float vector in order and maps the thickness to a size
	/// through DrawingScales before the polyline is subscribed.
	/// </summary>
	IPolygonShape GizmoFactory.CreateLine(ItemList pointList, bool addFace, DorveTo.Core.Common.Toolkit.Color.Color tint, DorveTo.Core.Common.Domain.Drawing.LineThickness lineThickness)
	{
		lock (modelDataService.GetSyncRoot())
		{
			GwmArgs polyline = new GwmArgs(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select((System.Collections.Generic.IEnumerable<Vector32>)pointList, (Vector32 p) =>
			{
				return VectorExtensions.ToFloatVector(p);
			})), addFace, tint, DrawingScales.GetSize(lineThickness));

			polygonMeshStylingService.Subscribe(polyline);

			logUndoOperationService.NotifyChanged();

			return polyline;
		}
	}

	/// <summary>
	/// 2D counterpart of CreateLine: bounds become float 2D points, and labelAngle, drawInFront and
	/// useLabelGridValue go unchanged into the ColorSettingsModel.
	/// </summary>
	IRenderable GizmoFactory.CreateArea(ReadOnlyFrameList pointBounds, float labelAngle, DorveTo.Core.Common.Toolkit.Color.Color tint, DorveTo.Core.Common.Domain.Drawing.LineThickness lineThickness, bool drawInFront, bool useLabelGridValue)
	{
		lock (modelDataService.GetSyncRoot())
		{
			ColorSettingsModel grid = new ColorSettingsModel(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select((System.Collections.Generic.IEnumerable<Point2D>)pointBounds, (Point2D p) =>
			{
				return VectorExtensions.ToFloatPoint2D(p);
			})), useLabelGridValue, tint, labelAngle, DrawingScales.GetSize(lineThickness), drawInFront);

			polygonMeshWithCutoutsStylingService.Apply(grid);

			logUndoOperationService.NotifyChanged();

			return grid;
		}
	}

	IVisibleItem3 GizmoFactory.CreatePoint(Vector32 position, bool drawLabelInside, DorveTo.Core.Common.Toolkit.Color.Color labelTextColor, ColorValue labelTextBoxAlignment, DorveTo.Core.Common.Domain.Drawing.PointSymbolSize pointSymbolSize)
	{
		lock (modelDataService.GetSyncRoot())
		{
			// The label box alignment is resolved into a cell style by
			// pointsOfInterestStylingFactoryService before the marker is built.
			MarkerViewModel marker = new MarkerViewModel(VectorExtensions.ToFloatVector(position), labelTextColor, DrawingScales.GetSize(pointSymbolSize), pointsOfInterestStylingFactoryService.GetCellStyle(labelTextBoxAlignment), drawLabelInside);

			environmentService.Attach(marker);

			logUndoOperationService.NotifyChanged();

			return marker;
		}
	}

	ITextShape GizmoFactory.CreateText(Vector32 position, string definitionName, DorveTo.Core.Common.Toolkit.Color.Color tint, DorveTo.Core.Common.Domain.Drawing.TextSize textSizeOverride, FontStyle fontStyle, ITextStyle textStyle, bool useWhiteBackground)
	{
		lock (modelDataService.GetSyncRoot())
		{
			// The text content comes from stylingService.ReadStreamItems for definitionName with
			// the same font and text style that are also stored on the label.
			EtdArgs label = new EtdArgs(stylingService.ReadStreamItems(definitionName, fontStyle, textStyle), VectorExtensions.ToFloatVector(position), DrawingScales.GetSize(textSizeOverride), tint, fontStyle, textStyle, useWhiteBackground);

			strokedPolyLabelStylingService.AddOverlay(label);

			logUndoOperationService.NotifyChanged();

			return label;
		}
	}

	IMarkerShape GizmoFactory.CreateMarker(Vector32 position, Quaternion orientation, Vector33 pointVector, Document2 metrics)
	{
		lock (modelDataService.GetSyncRoot())
		{
			// Uncoloured variant with MarkerKind.Default and a null colour; CreateCircle differs
			// only by MarkerKind.Colored and overrideColor. metrics is cast through object to
			// MeshDataBase, which throws InvalidCastException for other types.
			ShapeRenderer shape = new ShapeRenderer(VectorExtensions.ToFloatVector(position), VectorExtensions.ToFloatPlane(orientation), VectorExtensions.ToFloatVector(pointVector), true, MarkerKind.Default, null, (MeshDataBase)(object)metrics);

			linkCollectionStylingService.AddDragListener(shape);

			logUndoOperationService.NotifyChanged();

			return shape;
		}
	}

	IMarkerShape GizmoFactory.CreateCircle(Vector32 position, Quaternion orientation, Vector33 pointVector, DorveTo.Core.Common.Toolkit.Color.Color overrideColor, Document2 metrics)
	{
		lock (modelDataService.GetSyncRoot())
		{
			ShapeRenderer shape = new ShapeRenderer(VectorExtensions.ToFloatVector(position), VectorExtensions.ToFloatPlane(orientation), VectorExtensions.ToFloatVector(pointVector), true, MarkerKind.Colored, overrideColor, (MeshDataBase)(object)metrics);

			linkCollectionStylingService.AddDragListener(shape);

			logUndoOperationService.NotifyChanged();

			return shape;
		}
	}

	Dimension GizmoFactory.CreateRectangle(Point2D vertexA, Point2D vertexB, DorveTo.Core.Common.Toolkit.Color.Color tint, bool flipNormalsIfNecessary)
	{
		lock (modelDataService.GetSyncRoot())
		{
			// Only the two corner points and the flags are stored, each point through the 2D float
			// conversion.
			FomArgs dimension = new FomArgs(VectorExtensions.ToFloatPoint2D(vertexA), VectorExtensions.ToFloatPoint2D(vertexB), flipNormalsIfNecessary, tint);

			planarPolyBoundaryStylingService.AddItem(dimension);

			logUndoOperationService.NotifyChanged();

			return dimension;
		}
	}

	/// <summary>
	/// Builds an indexed triangle mesh: one float vertex per surface point and three indices per
	/// line record, so the index array is filled exactly once all records are visited.
	/// </summary>
	IColoredItem GizmoFactory.CreateArrow(Surface2 surface, DorveTo.Core.Common.Toolkit.Color.Color tint, bool weldPlanarBoundaries)
	{
		System.Collections.Generic.IReadOnlyList<Vector32> points = surface.GetPoints();
		Vector34[] vertices = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(points, (Vector32 p) => VectorExtensions.ToFloatVector(p)));

		// Normals are computed per vertex over the whole surface, so normals[i] pairs with
		// vertices[i].
		System.Collections.Generic.IReadOnlyList<Direction3D> vertexNormals = MeshExtensions.ComputeVertexNormals(surface, true);
		Vector34[] normals = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(vertexNormals, (Direction3D v) => VectorExtensions.ToFloatVector(v)));
		uint[] indices = new uint[surface.GetLines().Count * 3];
		int index = 0;

		foreach (LineRecord line in surface.GetLines())
		{
			Triangle triangle = MeshExtensions.ResolveTriangle(surface, line);
			// The resolved triangle is projected onto the XY plane by dropping Z before its
			// convexity is tested.
			ReadOnlyPointList outline = GeometryExtensions5.BuildPolygon(new System.Collections.Generic.List<Point2D>
			{
				new Point2D(triangle.First().X, triangle.First().Y),
				new Point2D(triangle.Second().X, triangle.Second().Y),
				new Point2D(triangle.Third().X, triangle.Third().Y)
			});

			// A null outline counts as not convex and sends the triangle to the reversed branch.
			bool isConvex = outline != null && GeometryExtensions5.IsConvex(outline);

			// Convex triangles keep A, B, C order; others are written C, B, A, reversing winding.
			// A record with indices 4, 7, 9 yields 4, 7, 9 or 9, 7, 4. Convert.ToUInt32 throws
			// OverflowException on a negative index.
			if (isConvex)
			{
				indices[index++] = System.Convert.ToUInt32(line.VertexAIndex);
				indices[index++] = System.Convert.ToUInt32(line.VertexBIndex);
				indices[index++] = System.Convert.ToUInt32(line.VertexCIndex);
			}
			else
			{
				indices[index++] = System.Convert.ToUInt32(line.VertexCIndex);
				indices[index++] = System.Convert.ToUInt32(line.VertexBIndex);
				indices[index++] = System.Convert.ToUInt32(line.VertexAIndex);
			}
		}

		// All index building is done by here, so the lock covers only mesh construction,
		// registration and notification.
		lock (modelDataService.GetSyncRoot())
		{
			ColorStateNotifier mesh = new ColorStateNotifier(vertices, normals, indices, tint, weldPlanarBoundaries);

			planarPolyStylingService.Attach(mesh);

			logUndoOperationService.NotifyChanged();

			return mesh;
		}
	}

	/// <summary>
	/// Same index scheme as CreateArrow on a 2D polygon: vertices are the polygon's points, no
	/// normals are built, and the triangle for the convexity test is read straight from those
	/// points without projection.
	/// </summary>
	IColorItem GizmoFactory.CreateDimension(IProjectCollections polygon, float polygonSmoothness, DorveTo.Core.Common.Toolkit.Color.Color tint, bool flipNormalsIfNecessary)
	{
		System.Collections.Generic.IReadOnlyList<Point2D> points = polygon.GetPoints();
		Point22[] vertices = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(points, (Point2D p) => VectorExtensions.ToFloatPoint2D(p)));
		uint[] indices = new uint[polygon.GetLines().Count * 3];
		int index = 0;

		foreach (LineRecord line in polygon.GetLines())
		{
			// The BuildPolygon result goes directly to IsConvex; convex triangles keep A, B, C
			// order and the rest are reversed to C, B, A.
			if (GeometryExtensions5.IsConvex(GeometryExtensions5.BuildPolygon(new System.Collections.Generic.List<Point2D>
			{
				polygon.GetPoints()[line.VertexAIndex],
				polygon.GetPoints()[line.VertexBIndex],
				polygon.GetPoints()[line.VertexCIndex]
			})))
			{
				indices[index++] = System.Convert.ToUInt32(line.VertexAIndex);
				indices[index++] = System.Convert.ToUInt32(line.VertexBIndex);
				indices[index++] = System.Convert.ToUInt32(line.VertexCIndex);
			}
			else
			{
				indices[index++] = System.Convert.ToUInt32(line.VertexCIndex);
				indices[index++] = System.Convert.ToUInt32(line.VertexBIndex);
				indices[index++] = System.Convert.ToUInt32(line.VertexAIndex);
			}
		}

		lock (modelDataService.GetSyncRoot())
		{
			// polygonSmoothness and flipNormalsIfNecessary pass through to MarkerStyle unchanged.
			MarkerStyle shape = new MarkerStyle(vertices, indices, polygonSmoothness, tint, flipNormalsIfNecessary);

			planarPolyLabelStylingService.ApplyResult(shape);

			logUndoOperationService.NotifyChanged();

			return shape;
		}
	}

	#endregion GizmoFactory Members
}
