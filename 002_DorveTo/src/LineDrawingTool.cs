/*
 * Interactive polyline and polygon drawing. Pointer updates produce a cursor position that can be
 * snapped to straight or right-angle continuations and to rounded lengths, and each published
 * selection adds a vertex. Completing the figure passes the tracked vertices to their items.
 * _Coordinates holds the vertices in order, _PointCountAccumulator groups them into undo batches,
 * and _UnconvertedCoordinates mirrors them as 2D points to reject repeats, so all three must
 * change together. Each change to the vertex list is followed by _UpdateCompletionStatus,
 * _UpdateCoordinateMarkers and _UpdateInformationCoordinatesIfNeeded, which rebuild the drawing
 * mode, vertex markers, outline, live segment and labels. _ClearDrawing empties all of it and, if
 * any figure was completed, reports the undo, figure and point counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Data.Base.Disposables.Disposable;
using DorveTo.Core.Resources.L10N.Common;

abstract partial class LineDrawingTool : SurveyMapViewModelBase
{
	/// <summary>
	/// Read only by _CanExtendGuidedBreakline, which allows guided extension just for the Mesh and
	/// Surface values.
	/// </summary>
	readonly ICurrentValueSource	currentValueSource;
	readonly IUnitSettings2			unitSettings;
	readonly ISnapCalculator		snapCalculator;
	readonly DrawingStyle			drawingStyle;
	readonly IObjectSource			syncSource;
	readonly ISelectionState		selectionState;
	readonly IDrawingFactory		drawingFactory;
	readonly IPathPlanner			pathPlanner;
	readonly ILineDrawingState		lineDrawingState;
	readonly IObservableList		observableList;
	readonly IStyleWriter			styleWriter;
	readonly IItemCollection3		itemCollection;
	/// <summary>
	/// Supplies IsSnappingEnabled and is flipped by DisposeCoreAsync.
	/// </summary>
	readonly IDirtyState			snappingState;
	readonly GraphicsLayer			graphicsLayer;
	readonly DrawingLayer			drawingLayer;
	readonly IToastPresenter		toastPresenter;
	/// <summary>
	/// Decides the minimum vertex count (3 instead of 2), whether completion builds a ring, and
	/// whether the cursor also snaps against the first edge and previews a closing segment.
	/// </summary>
	readonly bool					isClosedShape;
	/// <summary>
	/// Created in the constructor and disposed in ResetDrawingState; unsnapped positions are looked
	/// up through it before they become vertices.
	/// </summary>
	readonly IMeasurementSource		pointCache;

	/// <summary>
	/// Preview graphics owned by this tool. Each is removed through graphicsLayer.Visit and set to
	/// null before it is rebuilt or when the drawing is cleared.
	/// </summary>
	IActiveSelectionView	pathLine;
	IActiveSelectionView	informationCoordinate1;
	ChildItem				informationCoordinate2;
	ChildItem				informationValue1;
	ChildItem				informationValue2;
	/// <summary>
	/// While true, _UpdateCompletionStatus reports Suspended whatever the vertex count, and the
	/// undo and selection overrides skip their work.
	/// </summary>
	bool					isSuspended;
	/// <summary>
	/// Cursor position after snapping, or null when there is no current location; recomputed from
	/// scratch by _UpdateCurrentLocation.
	/// </summary>
	Vector32?				_CurrentLocation;
	bool					_IsUnsnappedLocation;
	bool					_IsDistanceSnapped;
	/// <summary>
	/// 180 or 90 degrees when the cursor snapped against the last segment (_AngleRight) or the
	/// first edge (_AngleLeft); shown as green labels.
	/// </summary>
	Angle?					_AngleRight;
	Angle?					_AngleLeft;
	/// <summary>
	/// Usage counters, reset to zero at the end of each _ClearDrawing after they are reported.
	/// </summary>
	int						_FiguresTotal;
	int						_PointsTotal;
	int						_UndoCount;

	/// <summary>
	/// Vertices that landed exactly on an editable snapped item, paired with that item's provider;
	/// UpdatePreview visits each of them when a figure completes.
	/// </summary>
	readonly IList<Tuple<Vector32, IPropertyProvider>>	_CoordinateTracker				= new List<Tuple<Vector32, IPropertyProvider>>();
	readonly List<Vector32>								_Coordinates					= new List<Vector32>();
	readonly List<Vector32>								_HorizontallyConvertedJunctions	= new List<Vector32>();
	readonly List<IPlottedItem>							temporaryCoordinateMarkers		= new List<IPlottedItem>();
	/// <summary>
	/// 2D copies of the vertices, used to refuse a new point whose 2D position is already a vertex.
	/// </summary>
	readonly HashSet<Point2D>							_UnconvertedCoordinates			= new HashSet<Point2D>();
	/// <summary>
	/// One entry per undo batch, holding how many vertices that batch added. Single clicks push 1,
	/// and a guided route pushes 1 and then increments it, so the entries sum to
	/// _Coordinates.Count.
	/// </summary>
	readonly List<int>									_PointCountAccumulator			= new List<int>();

	/// <summary>
	/// Colour and thickness of the outline drawn through the committed vertices.
	/// </summary>
	protected abstract Color GetPreviewColor();

	protected abstract LineThickness GetPreviewThickness();

	/// <summary>
	/// Final check on the vertex list before a completed figure is committed. Returning false
	/// leaves the drawing in place.
	/// </summary>
	protected abstract bool Validate(IReadOnlyList<Vector32> path);

	public LineDrawingTool(
		ICurrentValueSource currentValueSource,
		IServiceLocator serviceLocator,
		IUnitSettings2 unitSettings,
		ISnapCalculator snapCalculator,
		DrawingStyle drawingStyle,
		IObjectSource syncSource,
		IPathPlanner pathPlanner,
		ILineDrawingState lineDrawingState,
		IObservableList observableList,
		IStyleWriter styleWriter,
		IDirtyState snappingState,
		IPagedSource pagedSource,
		IToastPresenter toastPresenter,
		bool isClosedShape
	)
		: base(serviceLocator)
	{
		this.currentValueSource	= currentValueSource;
		this.unitSettings		= unitSettings;
		this.snapCalculator		= snapCalculator;
		this.drawingStyle		= drawingStyle;
		this.syncSource			= syncSource;
		// These four collaborators come from the service locator rather than from parameters.
		this.drawingFactory		= serviceLocator.GetValidator();
		this.selectionState		= serviceLocator.GetReader();
		this.pathPlanner		= pathPlanner;
		this.drawingLayer		= serviceLocator.GetRepository();
		this.lineDrawingState	= lineDrawingState;
		this.observableList		= observableList;
		this.styleWriter		= styleWriter;
		this.itemCollection		= serviceLocator.GetMapper();
		this.snappingState			= snappingState;
		this.graphicsLayer		= serviceLocator.GetBuilder();
		this.toastPresenter		= toastPresenter;
		this.isClosedShape		= isClosedShape;
		// The point cache lives as long as this tool until ResetDrawingState disposes it.
		this.pointCache			= pagedSource.GetItemAt(null, 100);

		// Every item-id change recomputes the snapped cursor and redraws the live segment and
		// labels.
		GetItemIdChanges().Subscribe(_OnItemIdChanged);
	}

	protected IMeasurementSource GetPointCache() => pointCache;

	protected override bool IsGroupingEnabled() => false;
	protected override bool	ShouldClearSelection() => false;
	protected override bool	CanPublishSelection() => false;
	protected override bool	GetInitialSelection() => false;
	protected override bool	CanUpdateSelectionGroup() => false;
	protected override bool	IsSnappingEnabled() => snappingState.IsSnappingEnabled();
	protected override bool	GetDefaultInputState() => true;
	protected override bool	GetCurrentInputState() => false;
	protected override bool	CanCopyLabels() => true;

	protected override void OnListeningStarted()
	{
		lineDrawingState.SetLineMode(LineDrawingMode.Free);
	}

	protected override void ResetDrawingState()
	{
		_ClearDrawing();
		GetPointCache().Dispose();
	}

	protected override ToolKind GetPageKey()
	{
		return ToolKind.Line;
	}

	protected override void OnExitDrawingMode()
	{
		UpdatePreview();
	}

	protected override void PublishCurrentSelection()
	{
		base.PublishCurrentSelection();

		// While a guided route is being inserted, selections add nothing.
		if (DrawingMode != BreaklineStatus.Suspended)
		{
			if (GetPreviousLocation() != null)
			{
				Vector32 newCoordinate;

				if (_CurrentLocation.HasValue)
				{
					newCoordinate = _CurrentLocation.Value;

					// A cursor position that did not snap to an item is replaced by the point
					// cache's coordinate for its 2D position before it is added.
					if (_IsUnsnappedLocation)
					{
						newCoordinate = GetPointCache().GetCoordinateWithValue(GeometryHelper.ToPoint2D(_CurrentLocation.Value));
					}
				}
				else if (GetPreviousLocation().GetSecond() != null)
				{
					newCoordinate = GetPreviousLocation().GetFirst();
				}
				else
				{
					newCoordinate = GetPointCache().GetCoordinateWithValue(GetPreviousLocation().GetFirst().X, GetPreviousLocation().GetFirst().Y);
				}

				_AddSelectedPoint(newCoordinate);
			}
		}
	}

	protected override void OnDrawingEnded()
	{
		base.OnDrawingEnded();

		if (DrawingMode != BreaklineStatus.Suspended)
		{
			UpdatePreview();
		}
	}

	protected override Task ShowCoreAsync()
	{
		if (DrawingMode != BreaklineStatus.Suspended)
		{
			if (_PointCountAccumulator.Count > 0)
			{
				// Removes the whole last batch. For example, with accumulator [1, 4], the last
				// four vertices are popped and the accumulator becomes [1]; each popped vertex
				// also leaves the tracker and the 2D set.
				var removeCount = _PointCountAccumulator.Last();
				_PointCountAccumulator.RemoveAt(_PointCountAccumulator.Count - 1);

				for (int i = 0; i < removeCount; ++i)
				{
					var info = _Coordinates.Last();
					_RemoveLine(info);
					_UnconvertedCoordinates.Remove(GeometryHelper.ToPoint2D(info));
					_Coordinates.RemoveAt(_Coordinates.Count - 1);
					++_UndoCount;
				}

				_UpdateCompletionStatus();
				_UpdateCoordinateMarkers();
				_UpdateInformationCoordinatesIfNeeded();
			}
		}

		return base.ShowCoreAsync();
	}

	protected override Task LoadCoreAsync()
	{
		if (DrawingMode != BreaklineStatus.Suspended)
		{
			if (_PointCountAccumulator.Count > 0)
			{
				var removeCount = _PointCountAccumulator.Last();
				if (removeCount == 1)
				{
					_PointCountAccumulator.RemoveAt(_PointCountAccumulator.Count - 1);
				}
				else
				{
					// Removes only the last vertex. Its batch count drops by one, and the entry is
					// removed once it would reach zero; for example, [1, 4] becomes [1, 3].
					_PointCountAccumulator[_PointCountAccumulator.Count - 1] = removeCount - 1;
				}
				var info = _Coordinates.Last();
				_RemoveLine(info);
				_UnconvertedCoordinates.Remove(GeometryHelper.ToPoint2D(info));
				_Coordinates.RemoveAt(_Coordinates.Count - 1);
				++_UndoCount;
				_UpdateCompletionStatus();
				_UpdateCoordinateMarkers();
				_UpdateInformationCoordinatesIfNeeded();
			}
		}

		return base.LoadCoreAsync();
	}

	protected override Task CloseCoreAsync()
	{
		// These three overrides only switch the line mode; the next cursor update applies the new
		// mode to arc previews, guided extension and distance snapping.
		lineDrawingState.SetLineMode(LineDrawingMode.Arc);
		return base.CloseCoreAsync();
	}

	protected override Task RefreshCoreAsync()
	{
		lineDrawingState.SetLineMode(LineDrawingMode.GuidedBreakline);
		return base.RefreshCoreAsync();
	}

	protected override Task ValidateCoreAsync()
	{
		lineDrawingState.SetLineMode(LineDrawingMode.Free);
		return base.ValidateCoreAsync();
	}

	protected override Task DisposeCoreAsync()
	{
		// This inverts the current geometry-snapping switch.
		snappingState.SetSnappingEnabled(!snappingState.IsSnappingEnabled());
		// Recomputes the cursor so that the flipped snapping state takes effect at once.
		RefreshLocation();
		return base.DisposeCoreAsync();
	}

	protected void UpdatePreview()
	{
		// A completable figure is committed and cleared. Otherwise an incomplete one is discarded
		// only when it has too few vertices to ever become a figure.
		if (_CanComplete())
		{
			// List change notifications are held back until the figure's tracked items have all
			// been visited.
			using (observableList.DeferChanges())
			{
				// Returning here skips _ClearDrawing, so a figure that fails Validate stays on
				// screen for further editing.
				if (!Validate(_Coordinates))
				{
					return;
				}

				++_FiguresTotal;

				foreach (var item in _CoordinateTracker)
				{
					var visitor = new ItemInsertionVisitor(styleWriter, item.Item1);
					item.Item2.Accept(visitor);
				}
			}

			_ClearDrawing();
			return;
		}

		// With fewer than 3 vertices (closed) or 2 (open), the vertices are thrown away; a longer
		// but not completable path is kept.
		var minimumCount = isClosedShape ? 3 : 2;

		if (_Coordinates.Count < minimumCount)
		{
			_ClearDrawing();
		}
	}

	bool _CanComplete()
	{
		if (isClosedShape)
		{
			// A closed shape must form a ring that is simple. When the ring exists but crosses
			// itself, a failure toast explains why completion was refused.
			var path = GeometryExtensions5.BuildRing(_Coordinates);

			if (path != null && !GeometryExtensions5.IsSimple(path))
			{
				var message = MessageResources.CannotCompleteBoundary + StringResolver.ResolveString(-1973307195) + MessageResources.BoundaryCannotIntersect;
				toastPresenter.ShowToastAsync(ToastNotificationType.Failure, message);
			}

			return path != null && GeometryExtensions5.IsSimple(path);
		}

		// An open path completes only when MakeValidRing yields a figure and HasIntersections
		// finds none.
		var figure = GeometryExtensions4.MakeValidRing(_Coordinates);

		return figure != null && !GeometryExtensions4.HasIntersections(figure);
	}

	/// <summary>
	/// Returns true when the given points may be appended. This is always the case for the first
	/// point. Otherwise the result is false when any point repeats an existing vertex in 2D, or
	/// when the combined path fails MakeValidRing or has intersections.
	/// </summary>
	bool _DoesNextPathIntersect(IReadOnlyList<Vector32> path)
	{
		if (_Coordinates.Count == 0)
		{
			return true;
		}

		if (path.Any(x => _UnconvertedCoordinates.Contains(GeometryHelper.ToPoint2D(x))))
		{
			return false;
		}

		// Works on a copy so that _Coordinates is untouched by the trial.
		var measurements = _Coordinates.ToList();
		measurements.AddRange(path);
		var figure = GeometryExtensions4.MakeValidRing(measurements);

		return figure != null && !GeometryExtensions4.HasIntersections(figure);
	}

	void _ProcessMouseMove()
	{
		_UpdateCurrentLocation();
		_UpdateInformationCoordinatesIfNeeded();
	}

	bool _CanExtendGuidedBreakline()
	{
		if (currentValueSource.GetCurrent() != LogCategory2.Mesh &&
			currentValueSource.GetCurrent() != LogCategory2.Surface)
		{
			return false;
		}

		// Guided extension needs the Mesh or Surface category, at least two vertices and guided
		// line mode, and Ctrl must not be held.
		if (_Coordinates.Count < 2 || GetIsCtrlHeld())
		{
			return false;
		}

		return lineDrawingState.GetLineMode() == LineDrawingMode.GuidedBreakline;
	}

	void _UpdateCompletionStatus()
	{
		// Suspension takes priority, then any vertex means InProgress, and an empty list means
		// NotStarted.
		if (isSuspended)
		{
			SetDrawingMode(BreaklineStatus.Suspended);
			return;
		}

		if (_Coordinates.Count > 0)
		{
			SetDrawingMode(BreaklineStatus.InProgress);
			return;
		}

		SetDrawingMode(BreaklineStatus.NotStarted);
	}

	void _UpdateCoordinateMarkers()
	{
		// Markers and outline are replaced as a whole under the lock on syncSource's payload: old
		// graphics are removed, then one small filled point is made per vertex, plus an outline if
		// MakeValidRing accepts the vertices.
		lock (syncSource.GetPayload())
		{
			if (pathLine != null)
			{
				graphicsLayer.Visit(pathLine);
				pathLine = null;
			}

			foreach (var item in temporaryCoordinateMarkers)
			{
				graphicsLayer.Visit(item);
			}
			temporaryCoordinateMarkers.Clear();

			var vertexColor = drawingStyle.TemporaryVertexColor;

			foreach (var coordinate in _Coordinates)
			{
				temporaryCoordinateMarkers.Add(drawingFactory.CreatePoint(coordinate, true, vertexColor, ColorValue.Filled, PointSymbolSize.Small, false));
			}

			var figure = GeometryExtensions4.MakeValidRing(_Coordinates);

			if (figure != null)
			{
				pathLine = drawingFactory.CreateLine(figure, true, GetPreviewColor(), GetPreviewThickness(), false);
			}
		}
	}

	void _UpdateCurrentLocation()
	{
		// All snap results are reset first, so a missing location leaves no stale cursor or angle
		// labels.
		_CurrentLocation	= null;
		_IsDistanceSnapped	= false;
		_AngleRight			= null;
		_AngleLeft			= null;
		_IsUnsnappedLocation = false;

		var location = GetCurrentLocation();

		if (location == null)
		{
			return;
		}

		_CurrentLocation		= location.GetFirst();
		_IsUnsnappedLocation	= GetCurrentLocation().GetSecond() == null;

		// A location that is already snapped to an existing item, or one taken while Ctrl is held, is
		// kept as is, with no angle or distance snapping.
		if (location.GetSecond() != null || GetIsCtrlHeld())
		{
			return;
		}

		// Angle snapping needs a visible grid and at least one full segment to measure the turn
		// against.
		if (lineDrawingState.IsGridVisible() && _Coordinates.Count > 1)
		{
			var relative1	= GeometryHelper.ToPoint2D(_Coordinates[_Coordinates.Count - 1]);
			var relative2	= GeometryHelper.ToPoint2D(_Coordinates[_Coordinates.Count - 2]);
			var relative0	= GeometryHelper.ToPoint2D(_CurrentLocation.Value);

			UnitVector2? deltaPlus2	= GeometryHelper.GetDirection(relative2, relative1);
			UnitVector2? deltaPlus	= GeometryHelper.GetDirection(relative1, relative0);

			if (deltaPlus2.HasValue && deltaPlus.HasValue)
			{
				// The snap tolerance is whatever ScaleSelection returns for the cursor's distance
				// from the selection origin, so it changes with that distance.
				var selection	= selectionState.GetSelectedJna();
				var distance	= GeometryHelper.GetDistance(selection.Value.Origin, _CurrentLocation.Value);
				var tolerance	= selectionState.ScaleSelection(distance);
				// Tries, in order, to continue straight along the last segment (180), then along
				// its Right and Left perpendiculars (90). The first candidate within tolerance
				// wins and replaces the cursor.
				var result		= FindSnapPoint(deltaPlus2.Value, deltaPlus.Value, relative1, relative0, tolerance);

				if (!result.HasValue)
				{
					result = FindSnapPoint(deltaPlus2.Value.Right, deltaPlus.Value, relative1, relative0, tolerance);

					if (!result.HasValue)
					{
						result = FindSnapPoint(deltaPlus2.Value.Left, deltaPlus.Value, relative1, relative0, tolerance);

						if (result.HasValue)
						{
							_AngleRight = Angle.FromDegrees(90d);
						}
					}
					else
					{
						_AngleRight = Angle.FromDegrees(90d);
					}
				}
				else
				{
					_AngleRight = Angle.FromDegrees(180d);
				}

				if (result.HasValue)
				{
					_CurrentLocation = selectionState.FindSelectedItem(result.Value);
				}
			}

			// For closed shapes with three or more vertices, the same test is run from the first
			// vertex against the first edge, so the closing edge can meet it squarely.
			if (isClosedShape && _Coordinates.Count > 2)
			{
				var first	= GeometryHelper.ToPoint2D(_Coordinates[0]);
				var second	= GeometryHelper.ToPoint2D(_Coordinates[1]);
				relative0	= GeometryHelper.ToPoint2D(_CurrentLocation.Value);

				UnitVector2? closingDelta	= GeometryHelper.GetDirection(first, relative0);
				UnitVector2? firstDelta		= GeometryHelper.GetDirection(first, second);

				if (firstDelta.HasValue && closingDelta.HasValue)
				{
					var selection	= selectionState.GetSelectedJna();
					var distance	= GeometryHelper.GetDistance(selection.Value.Origin, _CurrentLocation.Value);
					var tolerance	= selectionState.ScaleSelection(distance);
					var result		= FindSnapPoint(firstDelta.Value, closingDelta.Value, first, relative0, tolerance);

					if (!result.HasValue)
					{
						result = FindSnapPoint(firstDelta.Value.Right, closingDelta.Value, first, relative0, tolerance);

						if (!result.HasValue)
						{
							result = FindSnapPoint(firstDelta.Value.Left, closingDelta.Value, first, relative0, tolerance);

							if (result.HasValue)
							{
								_AngleLeft = Angle.FromDegrees(90d);
							}
						}
						else
						{
							_AngleLeft = Angle.FromDegrees(90d);
						}
					}
					else
					{
						_AngleLeft = Angle.FromDegrees(180d);
					}

					if (result.HasValue)
					{
						_CurrentLocation = selectionState.FindSelectedItem(result.Value);

						// The closing snap moved the cursor, so the earlier 90 or 180 result on
						// the last segment is rechecked and kept only if it still holds within
						// 0.0001 degrees.
						if (_AngleRight.HasValue && deltaPlus2.HasValue)
						{
							var isStillSquare = false;
							deltaPlus = GeometryHelper.GetDirection(relative1, GeometryHelper.ToPoint2D(_CurrentLocation.Value));

							if (deltaPlus.HasValue)
							{
								var angle				= VectorMath.GetAngle(deltaPlus.Value, deltaPlus2.Value);
								var rightDistance		= Math.Abs(angle.ToDegrees() - 90d);
								var straightDistance	= Math.Abs(angle.ToDegrees() - 180d);

								if (rightDistance < 0.0001 || straightDistance < 0.0001)
								{
									isStillSquare = true;
								}
							}

							if (!isStillSquare)
							{
								_AngleRight = null;
							}
						}
					}
				}
			}
		}

		// Distance snapping is skipped when both angles are locked, since moving along the segment
		// would break one of them. It is also skipped in Arc mode.
		var areBothAnglesSnapped = _AngleRight.HasValue && _AngleLeft.HasValue;

		if (lineDrawingState.GetLineMode() != LineDrawingMode.Arc &&
			lineDrawingState.IsSnapping() &&
			_Coordinates.Count > 0 &&
			!areBothAnglesSnapped)
		{
			var thisCoordinate	= GeometryHelper.ToPoint2D(_Coordinates.Last());
			var targetCoordinate= GeometryHelper.ToPoint2D(_CurrentLocation.Value);
			var thisDistance	= GeometryHelper.GetDistance(targetCoordinate, thisCoordinate);
			// Snap rounds the straight-line length; null means no snapped length applies. For
			// example, last vertex (0,0) and cursor (3,4) give 5; a snapped 5.5 moves the cursor
			// along the same direction to (3.3,4.4).
			var newDistance		= snapCalculator.Snap(thisDistance, true);

			if (newDistance.HasValue)
			{
				UnitVector2? direction = GeometryHelper.GetDirection(thisCoordinate, targetCoordinate);

				if (direction.HasValue)
				{
					var offset			= VectorMath.Scale(direction.Value, newDistance.Value);
					var snappedPoint	= thisCoordinate + offset;
					_CurrentLocation	= selectionState.FindSelectedItem(snappedPoint);
					_IsDistanceSnapped	= true;
				}
			}
		}
	}

	void _UpdateInformationCoordinatesIfNeeded()
	{
		lock (syncSource.GetPayload())
		{
			// All four live graphics are removed before being rebuilt, so a stale label never
			// survives a cursor move.
			if (informationCoordinate1 != null)
			{
				graphicsLayer.Visit(informationCoordinate1);
				informationCoordinate1 = null;
			}
			if (informationCoordinate2 != null)
			{
				graphicsLayer.Visit(informationCoordinate2);
				informationCoordinate2 = null;
			}
			if (informationValue1 != null)
			{
				graphicsLayer.Visit(informationValue1);
				informationValue1 = null;
			}
			if (informationValue2 != null)
			{
				graphicsLayer.Visit(informationValue2);
				informationValue2 = null;
			}
			if (_Coordinates.Count > 0 && _CurrentLocation.HasValue)
			{
				var coordinate2 = _Coordinates.Last();
				var coordinate1 = _CurrentLocation.Value;

				var pathA = _BuildInformationCoordinates1(coordinate1);
				var pathB = _BuildInformationCoordinates(coordinate1);

				// The live segment is drawn in the normal segment colour when the cursor sits on
				// the last vertex in 2D or the new point would be accepted, and in red otherwise.
				var figureColor = GeometryHelper.ToPoint2D(coordinate2) == GeometryHelper.ToPoint2D(coordinate1) || _DoesNextPathIntersect(pathB) ? drawingStyle.TemporaryLineSegmentColor : Colors.Red;

				var figure = new ItemList(pathA);
				informationCoordinate1 = drawingFactory.CreateLine(figure, true, figureColor, LineThickness.Normal, false);

				// The length label follows the same Arc and snapping condition as distance
				// snapping in _UpdateCurrentLocation.
				if (lineDrawingState.GetLineMode() != LineDrawingMode.Arc && lineDrawingState.IsSnapping())
				{
					informationCoordinate2 = _BuildInformationCoordinate1(coordinate2, coordinate1);
				}

				if (_AngleRight.HasValue)
				{
					var content = string.Format(StringResolver.ResolveString(-1973147851), _AngleRight.Value.ToDegrees());
					var color = Colors.Green;
					informationValue1 = drawingFactory.CreateText(coordinate2, content, color, TextSize.Normal, FontStyle.Center, ITextStyle.Bottom, true);
					drawingLayer.SetLocked(informationValue1, true);
				}

				if (_AngleLeft.HasValue)
				{
					var content = string.Format(StringResolver.ResolveString(-1973147851), _AngleLeft.Value.ToDegrees());
					var color = Colors.Green;
					// The closing-angle label is anchored at the first vertex, where that angle is
					// measured.
					informationValue2 = drawingFactory.CreateText(_Coordinates[0], content, color, TextSize.Normal, FontStyle.Center, ITextStyle.Bottom, true);
					drawingLayer.SetLocked(informationValue2, true);
				}
			}
		}
	}

	List<Vector32> _BuildInformationCoordinates(Vector32 coordinate2)
	{
		var result = new List<Vector32> { coordinate2 };

		// Outside Arc mode, or with fewer than two vertices, the preview is just the cursor point.
		if (lineDrawingState.GetLineMode() == LineDrawingMode.Arc && _Coordinates.Count >= 2)
		{
			var thisCoordinate		= _Coordinates.Last();
			var k1					= GeometryHelper.ToPoint2D(thisCoordinate);
			var k2					= GeometryHelper.ToPoint2D(coordinate2);

			var extendedDelta		= GeometryHelper.VectorBetween(GeometryHelper.ToPoint2D(_Coordinates[_Coordinates.Count - 2]), k1);
			// The arc leaves the last vertex tangent to the last segment and passes through the
			// cursor.
			var possibles			= ArcGeometry.TangentCircle(new PlanePoint(GeometryHelper.ToPoint2D(thisCoordinate), extendedDelta), k2);

			if (possibles.HasValue)
			{
				var newDelta			= GeometryHelper.VectorBetween(k2, GeometryHelper.ToPoint2D(thisCoordinate));
				// The sign of the cross product picks the side on which the arc bends.
				var actualNewPosition	= VectorMath.CrossProduct(extendedDelta, newDelta) >= 0d;
				var list				= ArcGeometry.SampleArcWithElevation(possibles.Value, thisCoordinate, coordinate2, actualNewPosition, 60);

				if (list != null)
				{
					result = list.ToList();
					// The first of the 60 samples is dropped; _BuildInformationCoordinates1
					// prepends the last vertex itself.
					result.RemoveAt(0);
				}
			}
		}

		return result;
	}

	List<Vector32> _BuildInformationCoordinates1(Vector32 coordinate2)
	{
		// Builds the drawn preview: last vertex, then the straight or arc points to the cursor,
		// and for closed shapes with two or more vertices a return to the first vertex.
		var result = _BuildInformationCoordinates(coordinate2);

		var thisCoordinate = _Coordinates.Last();
		result.Insert(0, thisCoordinate);

		if (isClosedShape)
		{
			if (_Coordinates.Count > 1)
			{
				result.Add(_Coordinates[0]);
			}
		}

		return result;
	}

	ChildItem _BuildInformationCoordinate1(Vector32 coordinate2, Vector32 measurement3)
	{
		// White label at the segment midpoint, showing the 2D distance formatted by unitSettings.
		var coordinate1 = GeometryHelper.GetMidpoint(coordinate2, measurement3);
		var distance = GeometryHelper.GetDistance(GeometryHelper.ToPoint2D(coordinate2), GeometryHelper.ToPoint2D(measurement3));
		var text = unitSettings.FormatLength(distance);
		var color = Colors.White;
		var info = drawingFactory.CreateText(coordinate1, text, color, TextSize.Normal, FontStyle.Center, ITextStyle.Bottom, true);
		drawingLayer.SetLocked(info, true);
		return info;
	}

	void _SetIsSuspended(bool newValue)
	{
		isSuspended = newValue;

		_UpdateCompletionStatus();
	}

	void _ClearDrawing()
	{
		foreach (var item in temporaryCoordinateMarkers)
		{
			graphicsLayer.Visit(item);
		}
		temporaryCoordinateMarkers.Clear();

		if (pathLine != null)
		{
			graphicsLayer.Visit(pathLine);
			pathLine = null;
		}
		if (informationCoordinate1 != null)
		{
			graphicsLayer.Visit(informationCoordinate1);
			informationCoordinate1 = null;
		}
		if (informationCoordinate2 != null)
		{
			graphicsLayer.Visit(informationCoordinate2);
			informationCoordinate2 = null;
		}
		if (informationValue1 != null)
		{
			graphicsLayer.Visit(informationValue1);
			informationValue1 = null;
		}
		if (informationValue2 != null)
		{
			graphicsLayer.Visit(informationValue2);
			informationValue2 = null;
		}

		_Coordinates					.Clear();
		_PointCountAccumulator			.Clear();
		_CoordinateTracker				.Clear();
		_HorizontallyConvertedJunctions	.Clear();
		_UnconvertedCoordinates			.Clear();
		SetDrawingMode(BreaklineStatus.NotStarted);

		// A session is reported only when at least one figure was committed since the last clear.
		if (_FiguresTotal > 0)
		{
			var undoStep = new MetricEntry<int> { Name = StringResolver.ResolveString(-1973147848) };
			undoStep.SetValue(_UndoCount);

			var figureStep = new MetricEntry<int> { Name = StringResolver.ResolveString(-1973151525) };
			figureStep.SetValue(_FiguresTotal);

			var pointStep = new MetricEntry<int> { Name = StringResolver.ResolveString(-1973151614) };
			pointStep.SetValue(_PointsTotal);

			var steps = new List<IReportEntry>
			{
				undoStep,
				figureStep,
				pointStep
			};

			HostBridge.BeginSession(StringResolver.ResolveString(-1973151576), string.Empty, ApplicationInfo.Application, DateTime.UtcNow, steps, false);
		}

		_UndoCount = 0;
		_PointsTotal = 0;
		_FiguresTotal = 0;
	}

	void _RemoveLine(Vector32 item)
	{
		// Removes just the first tracker entry whose coordinate matches, which pairs with an undo
		// popping one vertex.
		for (int i = 0; i < _CoordinateTracker.Count; ++i)
		{
			if (_CoordinateTracker[i].Item1 == item)
			{
				_CoordinateTracker.RemoveAt(i);
				break;
			}
		}
	}

	void _AddLine(Vector32 newCoordinate)
	{
		// A vertex is tracked only when the previous location snapped to an item at exactly this
		// coordinate and that item's options equal ColorScheme.Editable.
		if (GetPreviousLocation() != null &&
			GetPreviousLocation().GetSecond() != null &&
			GetPreviousLocation().GetFirst() == newCoordinate)
		{
			if (GetPreviousLocation().GetSecond().GetOptions() == ColorScheme.Editable)
			{
				_CoordinateTracker.Add(new Tuple<Vector32, IPropertyProvider>(newCoordinate, GetPreviousLocation().GetSecond().GetWriter()));
			}
		}
	}

	void _OnItemIdChanged(Vector32? itemId)
	{
		_ProcessMouseMove();
	}

	void _AddSelectedPoint(Vector32 newCoordinate)
	{
		// A guided breakline is traced on from its last segment towards the picked point as one
		// batch; otherwise the picked point joins the line on its own.
		if (_CanExtendGuidedBreakline())
		{
			var selection = selectionState.GetSelectedJna();
			var inserter = new PointBatchInserter
			{
				segment		= new LineSegment(_Coordinates[_Coordinates.Count - 2], _Coordinates[_Coordinates.Count - 1]),
				start		= newCoordinate,
				tolerance	= selectionState.ScaleSelection(GeometryHelper.GetDistance(selection.Value.Origin, newCoordinate)),
				owner		= this
			};
			_ = inserter.InsertPointsAsync();
			return;
		}

		// _TryAddCoordinateAsync finishes its work before returning a completed task, so the count
		// check right after it sees the result.
		var countBefore = _Coordinates.Count;
		_ = _TryAddCoordinateAsync(newCoordinate, true);
		if (_Coordinates.Count > countBefore)
		{
			++_PointsTotal;
		}
	}

	Task _TryAddCoordinateAsync(Vector32 newCoordinate, bool createNewPath)
	{
		var point = GeometryHelper.ToPoint2D(newCoordinate);
		var path = new List<Vector32> { newCoordinate };

		// Rejected points leave every list unchanged and add no undo entry.
		if (_DoesNextPathIntersect(path))
		{
			_UnconvertedCoordinates.Add(point);
			_Coordinates.Add(newCoordinate);
			_AddLine(newCoordinate);

			// True opens a new undo batch of one; false adds the point to the latest batch.
			if (createNewPath)
			{
				_PointCountAccumulator.Add(1);
			}
			else
			{
				// This requires an existing entry; the batch inserter always passes createNewPath
				// = true until its first point is accepted, so the list is never empty here.
				++_PointCountAccumulator[_PointCountAccumulator.Count - 1];
			}

			_UpdateCompletionStatus();
			_UpdateCoordinateMarkers();
			_UpdateInformationCoordinatesIfNeeded();
		}

		return Task.CompletedTask;
	}

	void _BeginSuspension()
	{
		_SetIsSuspended(true);
	}

	void _EndSuspension()
	{
		_SetIsSuspended(false);
	}

	/// <summary>
	/// Projects location onto the line from origin along direction and accepts the foot if it lies
	/// within tolerance. For example, origin (0,0), direction (1,0) and location (10,1) give a
	/// length of about 10.05 and a dot product of about 0.995, so the candidate is (10,0); it is
	/// returned when tolerance is at least 1.
	/// </summary>
	internal static Point2D? FindSnapPoint(UnitVector2 direction, UnitVector2 targetDirection, Point2D origin, Point2D location, double tolerance)
	{
		var length		= GeometryHelper.GetDistance(origin, location);
		var projection	= VectorMath.DotProduct(targetDirection, direction);
		var offset		= VectorMath.Scale(direction, length * projection);
		var candidate	= origin + offset;

		if (GeometryHelper.GetDistance(location, candidate) > tolerance)
		{
			return null;
		}

		return candidate;
	}

	sealed class PointBatchInserter
	{
		public LineSegment segment;

		public Vector32 start;

		public double tolerance;

		public LineDrawingTool owner;

		internal async Task InsertPointsAsync()
		{
			// The scope pairs _BeginSuspension with _EndSuspension, so selections and undo are
			// held off while the route is inserted.
			using (new ActionScope2(owner._BeginSuspension, owner._EndSuspension))
			{
				var createNewPath = true;

				// Each planned point goes through the normal acceptance test; rejected points are
				// skipped and the loop carries on.
				foreach (var point in owner.pathPlanner.PlanRoute(segment, start, tolerance))
				{
					var countBefore = owner._Coordinates.Count;
					await owner._TryAddCoordinateAsync(point, createNewPath);
					// Only the first accepted point opens a new undo entry, so a whole route undoes
					// as one step in ShowCoreAsync.
					if (owner._Coordinates.Count > countBefore)
					{
						createNewPath = false;
						++owner._PointsTotal;
					}
				}
			}
		}
	}
}
