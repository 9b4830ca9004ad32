/*
 * Maintains a spatial index of points, line segments and triangles and answers two queries against
 * it: which owners fall inside a selection rectangle's frustum, and which lie under the target
 * point for snapping. The Add and Remove overloads count owners per primitive in per-type
 * dictionaries. They touch the grid of 25-unit cells only when a primitive gains its first owner
 * or loses its last one. Segments and triangles too big for a cell are kept in side sets and
 * tested one by one. Refresh recomputes the selection set and the ordered snap results from the
 * toggle setting, target point and viewpoint, and BroadcastChanges then pushes them to
 * subscribers, so Refresh is expected to run before BroadcastChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

/// <summary>
/// Serves as both the read side (ISelectionState) and the write side (IGeometryEditor) over one
/// shared index; during snapping, pool tasks only read the dictionaries and cell sets.
/// </summary>
sealed class FeatureTarget : ISelectionState, IGeometryEditor {

  /// <summary>
  /// Edge length of top-level grid cells; also the length limit beyond which a segment, or at which
  /// a triangle edge, is kept outside the grid.
  /// </summary>
  const double CellSize = 25d;
  /// <summary>
  /// Base tolerance for SelectByHit, SelectWithState and ScaleSelection, always passed through the
  /// function from CreateScaleFunc before use.
  /// </summary>
  const float SnapTolerance = 0.006f;
  /// <summary>
  /// Split subdivides a cell only once its element count exceeds 100, so a cell holding exactly 100
  /// stays as it is.
  /// </summary>
  const int MaxElementsPerCell = 100;
  /// <summary>
  /// Cells at height 8 or more are never split, which bounds the depth of subdivision no matter how
  /// many elements pile up in one cell.
  /// </summary>
  const int MaxCellHeight = 8;

  readonly IValueConverter2 _converter;
  readonly IToggleSetting _toggleSetting;
  readonly IItemSelectionState _itemSelectionState;
  readonly ITracingScope _tracingScope;
  readonly IMapController _mapController;
  readonly IConverterResolver _converterResolver;

  /// <summary>
  /// Grid keyed by RenderRect; top-level cells are registered on demand by the Add overloads, and
  /// cells with an entry hold the TrackedElementSets of points, lines and triangles.
  /// </summary>
  readonly KeyedRegistry2<TrackedElementSets> _cells;
  /// <summary>
  /// Maps each distinct point to every SourceWrapper sharing it; the list acts as an owner count
  /// that decides when the point enters or leaves the grid.
  /// </summary>
  readonly Dictionary<Vector32, IList<SourceWrapper>> _pointSources;
  /// <summary>
  /// Same sharing scheme for normalized boundary edges; also read directly for long segments, which
  /// never enter the grid.
  /// </summary>
  readonly Dictionary<LineSegment, IList<BoundaryData>> _segmentBoundaries;
  /// <summary>
  /// Same sharing scheme for triangles whose vertices went through OrderVertices.
  /// </summary>
  readonly Dictionary<Triangle, IList<AreaDrawable>> _triangleAreas;

  /// <summary>
  /// Segments longer than CellSize, tested by brute force in both ComputeSelectedItems and
  /// ComputeSnapResults.
  /// </summary>
  readonly HashSet<LineSegment> _longSegments;
  /// <summary>
  /// Triangles with any edge of at least CellSize, tested by brute force during snapping only.
  /// </summary>
  readonly HashSet<Triangle> _largeTriangles;

  /// <summary>
  /// Snap hits from the last Refresh, ordered by OrderByPriority; cleared at the start of every
  /// Refresh and by ResetState.
  /// </summary>
  IList<Tuple<TimedSample, IFlagProvider2>> _snapResults;
  /// <summary>
  /// Owners inside the selection frustum from the last Refresh, or null when the toggle setting has
  /// no rectangle, in which case BroadcastChanges emits no selection.
  /// </summary>
  ISet<IFlagProvider2> _selectedItems;
  IObservable<ISet<IFlagProvider2>> _selectedItemsChanges;
  IObservable<IReadOnlyList<ISelectableItem>> _snapItemsChanges;
  /// <summary>
  /// Snap items last emitted, compared by AreEqual so that an identical list is not emitted twice.
  /// </summary>
  IReadOnlyList<ISelectableItem> _snapItems;

  readonly Subject<ISet<IFlagProvider2>> _selectedItemsChangesSubject;
  readonly Subject<IReadOnlyList<ISelectableItem>> _snapItemsChangesSubject;
  readonly Subject<Vector32?> _hoveredPointChangesSubject;
  readonly Subject<Measurement2?> _targetPointChangesSubject;

  readonly IObservable<Vector32?> _hoveredPointChanges;
  readonly IObservable<Measurement2?> _targetPointChanges;

  /*----------------------------------------------------------------------------------
  *	C'tor
  *---------------------------------------------------------------------------------*/
  public FeatureTarget (
      IValueConverter2 converter,
      IToggleSetting toggleSetting,
      IItemSelectionState itemSelectionState,
      ITracingScope tracingScope,
      IMapController mapController,
      IConverterResolver converterResolver
      ) {

    _converter = converter;
    _toggleSetting = toggleSetting;
    _itemSelectionState = itemSelectionState;
    _tracingScope = tracingScope;
    _mapController = mapController;
    _converterResolver = converterResolver;

    _selectedItemsChangesSubject = new Subject<ISet<IFlagProvider2>>();
    _selectedItemsChanges = _selectedItemsChangesSubject;

    _snapItemsChangesSubject = new Subject<IReadOnlyList<ISelectableItem>>();
    _snapItemsChanges = _snapItemsChangesSubject;

    _hoveredPointChangesSubject = new Subject<Vector32?>();
    // Hovered and target streams drop consecutive equal values, so BroadcastChanges can push the
    // current value on every call without repeating it to subscribers.
    _hoveredPointChanges = _hoveredPointChangesSubject.DistinctUntilChanged();

    _targetPointChangesSubject = new Subject<Measurement2?>();
    _targetPointChanges = _targetPointChangesSubject.DistinctUntilChanged();

    // The registry receives CellSize, the same size handed to PointSnapper.GetCellIndices when
    // choosing top-level cells.
    _cells = new KeyedRegistry2<TrackedElementSets> (CellSize);
    _pointSources = new Dictionary<Vector32, IList<SourceWrapper>>();
    _segmentBoundaries = new Dictionary<LineSegment, IList<BoundaryData>>();
    _triangleAreas = new Dictionary<Triangle, IList<AreaDrawable>>();

    _snapResults = new List<Tuple<TimedSample, IFlagProvider2>>();
    _longSegments = new HashSet<LineSegment>();
    _largeTriangles = new HashSet<Triangle>();
    // Starts empty, so a first BroadcastChanges with no snap hits finds equal lists and emits
    // nothing for snap items.
    _snapItems = new List<ISelectableItem>();
  }

  #region ISelectionState methods
  IObservable<ISet<IFlagProvider2>> ISelectionState.SelectedSetStream () {
    return _selectedItemsChanges;
  }

  IObservable<IReadOnlyList<ISelectableItem>> ISelectionState.SelectedListStream () {
    return _snapItemsChanges;
  }

  public IObservable<Vector32?> SelectedKflStream () {
    return _hoveredPointChanges;
  }

  public IObservable<Measurement2?> SelectedJnaStream () {
    return _targetPointChanges;
  }

  /// <summary>
  /// Reads the item selection state directly rather than the last broadcast value, so it can differ
  /// from what subscribers last received.
  /// </summary>
  Vector32? ISelectionState.GetSelectedKfl () {
    return _itemSelectionState.GetHoveredItem ();
  }

  Measurement2? ISelectionState.GetSelectedJna () {
    return _itemSelectionState.GetTargetPoint ();
  }

  IReadOnlyList<ISelectableItem> ISelectionState.GetSelectedList () {
    return GetSnapItems ();
  }

  /// <summary>
  /// Converts the point with the converter, lets the resolver choose a position from the converted
  /// point, and converts that result back before returning it.
  /// </summary>
  Vector32 ISelectionState.FindSelectedItem (Point2D p) {
    Point2D worldPoint = _converter.Convert (p);
    Vector32 resolved = _converterResolver.Resolve (worldPoint);
    return _converter.ConvertBack (resolved);
  }

  void ISelectionState.SetSelectionEnabled (bool enabled) {
    _toggleSetting.SetSettingEnabled (enabled);
  }

  /// <summary>
  /// With a non-camera viewpoint the result is value times 0.006, e.g. 500 becomes 3; with a camera
  /// the value is ignored and only the scaled tolerance comes back.
  /// </summary>
  double ISelectionState.ScaleSelection (double value) {
    return CreateScaleFunc (_mapController.GetViewpoint ()) (value, SnapTolerance);
  }

  /// <summary>
  /// Returns null when there is no target point or when PointSnapper finds no snap within the
  /// scaled SnapTolerance; the segment does not need to be indexed.
  /// </summary>
  Vector32? ISelectionState.SelectByHit (LineSegment segment) {
    Measurement2? target = _itemSelectionState.GetTargetPoint ();
    Vector32? hit = null;
    if (target.HasValue) {
      Func<double, double, double> scale = CreateScaleFunc (_mapController.GetViewpoint ());
      TimedSample? snap = PointSnapper.FindSnapTarget (segment, target.Value, SnapTolerance, scale);
      if (snap.HasValue) {
        hit = snap.Value.GetLocation ();
      }
    }
    return hit;
  }

  /// <summary>
  /// Same flow as SelectByHit, but snaps to the given point and forwards the state flag to
  /// PointSnapper unchanged.
  /// </summary>
  Vector32? ISelectionState.SelectWithState (Measurement2 point, bool state) {
    Measurement2? target = _itemSelectionState.GetTargetPoint ();
    Vector32? hit = null;
    if (target.HasValue) {
      Func<double, double, double> scale = CreateScaleFunc (_mapController.GetViewpoint ());
      TimedSample? snap = PointSnapper.FindSnapTarget (point, state, target.Value, SnapTolerance, scale);
      if (snap.HasValue) {
        hit = snap.Value.GetLocation ();
      }
    }
    return hit;
  }
  #endregion

  #region IGeometryEditor methods
  /// <summary>
  /// ResetSetting runs before the value is read, so the selection is computed from the setting as
  /// it stands after the reset; snap results are cleared first, so a missing target point leaves an
  /// empty list rather than stale hits.
  /// </summary>
  void IGeometryEditor.Refresh () {
    IPoint viewpoint = _mapController.GetViewpoint ();
    _toggleSetting.ResetSetting ();
    if (_toggleSetting.GetSettingValue () != null) {
      _selectedItems = ComputeSelectedItems (_toggleSetting.GetSettingValue (), viewpoint);
    } else {
      _selectedItems = null;
    }

    _snapResults.Clear ();
    Measurement2? target = _itemSelectionState.GetTargetPoint ();
    if (target.HasValue) {
      ComputeSnapResults (target.Value, viewpoint);
    }
  }

  /// <summary>
  /// Hovered and target values are pushed on every call and filtered downstream, snap items are
  /// emitted only when AreEqual reports a change, and a non-null selection is emitted on every call
  /// without any comparison.
  /// </summary>
  void IGeometryEditor.BroadcastChanges () {
    _hoveredPointChangesSubject.OnNext (_itemSelectionState.GetHoveredItem ());
    _targetPointChangesSubject.OnNext (_itemSelectionState.GetTargetPoint ());

    IReadOnlyList<ISelectableItem> currSnapItems = GetSnapItems ();
    if (!AreEqual (_snapItems, currSnapItems)) {
      _snapItemsChangesSubject.OnNext (currSnapItems);
      _snapItems = currSnapItems;
    }

    if (_selectedItems != null) {
      // Subscribers receive their own copy, detached from the _selectedItems field.
      HashSet<IFlagProvider2> changes = new HashSet<IFlagProvider2> (_selectedItems);
      _selectedItemsChangesSubject.OnNext (changes);
    }
  }

  /// <summary>
  /// Only the first owner of a point indexes it in the grid; later owners of the same point are
  /// just appended in _pointSources by AddEntry.
  /// </summary>
  void IGeometryEditor.Add (SourceWrapper source) {
    Vector32 point = source.GetGeometry ();
    if (AddEntry (point, source)) {
      // GetCellIndices yields the top-level cells for the point; each is registered before Insert
      // descends into it.
      foreach (RenderRect cell in PointSnapper.GetCellIndices (point, CellSize)) {
        if (!_cells.IsPending (cell)) {
          _cells.Register (cell);
        }
        Insert (point, cell);
      }
    }
  }

  void IGeometryEditor.Add (BoundaryData boundary) {
    // Each edge is handled on its own, so one boundary can have edges in the grid, edges in
    // _longSegments and edges already indexed for another boundary.
    foreach (LineSegment segment in GetSegments (boundary)) {
      if (!AddEntry (segment, boundary)) {
        continue;
      }

      // Strictly greater than CellSize: a 25-unit edge still goes into the grid, while a 25.1-unit
      // edge is kept in _longSegments and never inserted into cells.
      if (segment.ComputeDistance () > CellSize) {
        _longSegments.Add (segment);
        continue;
      }

      foreach (RenderRect cell in PointSnapper.GetCellIndices (segment, CellSize)) {
        if (!_cells.IsPending (cell)) {
          _cells.Register (cell);
        }
        Insert (segment, cell);
      }
    }
  }

  void IGeometryEditor.Add (AreaDrawable area) {
    foreach (Triangle triangle in GetTriangles (area)) {
      if (!AddEntry (triangle, area)) {
        continue;
      }

      // IsLarge uses >=, so a triangle with a 25-unit edge is already kept out of the grid, unlike
      // a segment of the same length.
      if (IsLarge (triangle)) {
        _largeTriangles.Add (triangle);
        continue;
      }

      foreach (RenderRect cell in PointSnapper.GetCellIndices (triangle, CellSize)) {
        if (!_cells.IsPending (cell)) {
          _cells.Register (cell);
        }
        Insert (triangle, cell);
      }
    }
  }

  /// <summary>
  /// Mirrors Add: the point must have been added before, since RemoveEntry indexes the dictionary
  /// directly and throws KeyNotFoundException otherwise; the grid changes only when the last owner
  /// goes.
  /// </summary>
  void IGeometryEditor.Remove (SourceWrapper source) {
    Vector32 point = source.GetGeometry ();
    if (RemoveEntry (point, source)) {
      foreach (RenderRect cell in PointSnapper.GetCellIndices (point, CellSize)) {
        Erase (point, cell);
      }
    }
  }

  void IGeometryEditor.Remove (BoundaryData boundary) {
    // GetSegments yields the same normalized edges as at Add time, so the dictionary keys match.
    foreach (LineSegment segment in GetSegments (boundary)) {
      if (!RemoveEntry (segment, boundary)) {
        continue;
      }

      // The same length test as in Add tells which structure the segment was placed in.
      if (segment.ComputeDistance () > CellSize) {
        _longSegments.Remove (segment);
        continue;
      }

      foreach (RenderRect cell in PointSnapper.GetCellIndices (segment, CellSize)) {
        Erase (segment, cell);
      }
    }
  }

  void IGeometryEditor.Remove (AreaDrawable area) {
    foreach (Triangle triangle in GetTriangles (area)) {
      if (!RemoveEntry (triangle, area)) {
        continue;
      }

      if (IsLarge (triangle)) {
        _largeTriangles.Remove (triangle);
        continue;
      }

      foreach (RenderRect cell in PointSnapper.GetCellIndices (triangle, CellSize)) {
        Erase (triangle, cell);
      }
    }
  }

  void IGeometryEditor.Reset () {
    ResetState ();
  }
  #endregion

  /// <summary>
  /// Both Add and Remove derive their keys here, so every edge of the selection target passes
  /// through the same normalization each time.
  /// </summary>
  static IReadOnlyList<LineSegment> GetSegments (BoundaryData boundary) {
    return GeometryExtensions4.GetEdges (boundary.GetSelectionTarget ())
        .Select (GeometryExtensions3.NormalizeSegment3D)
        .ToList ();
  }

  /// <summary>
  /// Each face triangle's vertices go through OrderVertices, and these ordered triangles are the
  /// keys in _triangleAreas.
  /// </summary>
  static IReadOnlyList<Triangle> GetTriangles (AreaDrawable area) {
    return MeshExtensions.GetFaceTriangles (area.GetMesh ())
        .Select (t => TriangleGeometry.OrderVertices (t))
        .ToList ();
  }

  /// <summary>
  /// Samples whose provider reports enabled get their time replaced by 0, keeping location and
  /// value, and then all samples are sorted by ascending time. Example: a disabled hit at time 3
  /// and an enabled hit at time 5 come out as the enabled one (now 0) and then the disabled one
  /// (3). LINQ OrderBy is stable, so equal times keep their collection order.
  /// </summary>
  static List<Tuple<TimedSample, IFlagProvider2>> OrderByPriority (List<Tuple<TimedSample, IFlagProvider2>> samples) {
    List<Tuple<TimedSample, IFlagProvider2>> toReturn = new List<Tuple<TimedSample, IFlagProvider2>> ();
    foreach (Tuple<TimedSample, IFlagProvider2> t in samples) {
      if (t.Item2.IsEnabled ()) {
        toReturn.Add (new Tuple<TimedSample, IFlagProvider2> (
            new TimedSample (t.Item1.GetLocation (), 0d, t.Item1.GetValue ()), t.Item2));
        continue;
      }

      toReturn.Add (t);
    }

    return toReturn
        .OrderBy (t => t.Item1.GetTime ())
        .ToList ();
  }

  /// <summary>
  /// Equal only with the same length and, at each position, the same converter and validator under
  /// != and an Equals-equal store; order matters, so the same items in another order count as a
  /// change.
  /// </summary>
  static bool AreEqual (IReadOnlyList<ISelectableItem> a, IReadOnlyList<ISelectableItem> b) {
    if (a.Count != b.Count) {
      return false;
    }

    for (int i = 0; i < a.Count; ++i) {
      ISelectableItem first = a [i];
      ISelectableItem second = b [i];

      if (first.GetConverter () != second.GetConverter () ||
          !Equals (first.GetStore (), second.GetStore ()) ||
          first.GetValidator () != second.GetValidator ()) {
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// True when any of the three edges reaches CellSize; e.g. edges of 10, 24.9 and 25 make the
  /// triangle large.
  /// </summary>
  static bool IsLarge (Triangle triangle) {
    return GeometryHelper.Distance (triangle.First (), triangle.Second ()) >= CellSize ||
        GeometryHelper.Distance (triangle.Second (), triangle.Third ()) >= CellSize ||
        GeometryHelper.Distance (triangle.Third (), triangle.First ()) >= CellSize;
  }

  /// <summary>
  /// Builds one item per snap result, keeping the order from OrderByPriority.
  /// </summary>
  IReadOnlyList<ISelectableItem> GetSnapItems () {
    return _snapResults
        .Select (t => new ISelectableItem (t.Item2, t.Item1.GetLocation (), t.Item1.GetValue ()))
        .ToList ();
  }

  /// <summary>
  /// Empties the grid and every dictionary and side set but leaves _selectedItems and _snapItems,
  /// so subscribers only see the reset after the next Refresh and BroadcastChanges.
  /// </summary>
  void ResetState () {
    _cells.Reset ();
    _pointSources.Clear ();
    _segmentBoundaries.Clear ();
    _triangleAreas.Clear ();
    _longSegments.Clear ();
    _largeTriangles.Clear ();
    _snapResults.Clear ();
  }

  /// <summary>
  /// The frustum is built from the viewpoint and rectangle and converted to world space; if the
  /// viewpoint yields no frustum, the result is an empty set. Registered top-level cells are walked
  /// by CollectSelected and long segments are tested here directly; triangles are not part of this
  /// selection.
  /// </summary>
  ISet<IFlagProvider2> ComputeSelectedItems (Rectangle2 rect, IPoint viewpoint) {
    HashSet<IFlagProvider2> selected = new HashSet<IFlagProvider2> ();
    TetraFacets frustum = viewpoint.GetFrustum (rect);
    TetraFacets worldFrustum = frustum == null ? null : _converter.ConvertFacets (frustum);
    if (worldFrustum != null) {
      foreach (RenderRect cell in _cells.GetPending ()) {
        CollectSelected (worldFrustum, cell, selected);
      }

      foreach (LineSegment segment in _longSegments) {
        if (GeometryExtensions2.IntersectsSegment (worldFrustum, segment)) {
          foreach (BoundaryData boundary in _segmentBoundaries [segment]) {
            if (boundary.GetInner ().IsVisible) {
              selected.Add (boundary);
            }
          }
        }
      }
    }

    return selected;
  }

  /// <summary>
  /// Returns true only when the point is new, telling the caller to insert it into the grid; a
  /// repeated point just records one more owner, and the same source added twice is stored twice.
  /// </summary>
  bool AddEntry (Vector32 point, SourceWrapper source) {
    if (_pointSources.ContainsKey (point)) {
      _pointSources [point].Add (source);
      return false;
    }

    _pointSources.Add (point, new List<SourceWrapper> { source });
    return true;
  }

  bool AddEntry (LineSegment segment, BoundaryData boundary) {
    if (_segmentBoundaries.ContainsKey (segment)) {
      _segmentBoundaries [segment].Add (boundary);
      return false;
    }

    _segmentBoundaries.Add (segment, new List<BoundaryData> { boundary });
    return true;
  }

  bool AddEntry (Triangle triangle, AreaDrawable area) {
    if (_triangleAreas.ContainsKey (triangle)) {
      _triangleAreas [triangle].Add (area);
      return false;
    }

    _triangleAreas.Add (triangle, new List<AreaDrawable> { area });
    return true;
  }

  /// <summary>
  /// Removes one occurrence of the source and returns true once no owner is left, which tells the
  /// caller to erase the point from the grid.
  /// </summary>
  bool RemoveEntry (Vector32 point, SourceWrapper source) {
    IList<SourceWrapper> sources = _pointSources [point];
    sources.Remove (source);
    if (sources.Any ()) {
      return false;
    }

    _pointSources.Remove (point);
    return true;
  }

  /// <summary>
  /// With a single owner left, the whole key is dropped without comparing that owner to the given
  /// boundary; otherwise one occurrence is removed and the segment stays indexed.
  /// </summary>
  bool RemoveEntry (LineSegment segment, BoundaryData boundary) {
    IList<BoundaryData> boundaries = _segmentBoundaries [segment];
    if (boundaries.Count == 1) {
      _segmentBoundaries.Remove (segment);
      return true;
    }

    boundaries.Remove (boundary);
    return false;
  }

  bool RemoveEntry (Triangle triangle, AreaDrawable area) {
    IList<AreaDrawable> areas = _triangleAreas [triangle];
    if (areas.Count == 1) {
      _triangleAreas.Remove (triangle);
      return true;
    }

    areas.Remove (area);
    return false;
  }

  /// <summary>
  /// Descends from the given cell while the point lies within the cell's bounds, until it reaches a
  /// cell that has an entry, where the point is added and Split may subdivide. Returns true only
  /// when this exact cell received the point; results of child calls are not passed up.
  /// </summary>
  bool Insert (Vector32 point, RenderRect cell) {
    if (PointSnapper.IsInsideBounds (point, _cells.ComputeBounds (cell))) {
      if (_cells.HasEntry (cell)) {
        TrackedElementSets sets = _cells.GetValue (cell);
        sets.GetElements ().Add (point);
        Split (cell, sets);
        return true;
      }

      foreach (RenderRect child in TileGrid.Children3D (cell)) {
        Insert (point, child);
      }
    }

    return false;
  }

  bool Insert (LineSegment segment, RenderRect cell) {
    if (PointSnapper.IsInsideBounds (segment, _cells.ComputeBounds (cell))) {
      if (_cells.HasEntry (cell)) {
        TrackedElementSets sets = _cells.GetValue (cell);
        sets.GetLines ().Add (segment);
        Split (cell, sets);
        return true;
      }

      foreach (RenderRect child in TileGrid.Children3D (cell)) {
        Insert (segment, child);
      }
    }

    return false;
  }

  /// <summary>
  /// Uses an intersection test instead of containment, so a triangle straddling several cells is
  /// added to each entry-holding cell it overlaps.
  /// </summary>
  bool Insert (Triangle triangle, RenderRect cell) {
    if (GeometryExtensions.IntersectsTriangle (_cells.ComputeBounds (cell), triangle)) {
      if (_cells.HasEntry (cell)) {
        TrackedElementSets sets = _cells.GetValue (cell);
        sets.GetLabels ().Add (triangle);
        Split (cell, sets);
        return true;
      }

      foreach (RenderRect child in TileGrid.Children3D (cell)) {
        Insert (triangle, child);
      }
    }

    return false;
  }

  /// <summary>
  /// Returns early unless the cell holds more than 100 elements and is below height 8; e.g. 101
  /// elements at height 3 are split, 500 at height 8 are not. Otherwise Expand supplies the child
  /// cells, and each element is copied into every child whose bounds contain or intersect it.
  /// </summary>
  void Split (RenderRect cell, TrackedElementSets sets) {
    if (sets.Count <= MaxElementsPerCell || cell.Height () >= MaxCellHeight) {
      return;
    }

    foreach (RenderRect child in _cells.Expand (cell)) {
      Envelope bounds = _cells.ComputeBounds (child);
      TrackedElementSets childSets = _cells.GetValue (child);

      foreach (Vector32 point in sets.GetElements ()) {
        if (PointSnapper.IsInsideBounds (point, bounds)) {
          childSets.GetElements ().Add (point);
        }
      }

      foreach (LineSegment segment in sets.GetLines ()) {
        if (PointSnapper.IsInsideBounds (segment, bounds)) {
          childSets.GetLines ().Add (segment);
        }
      }

      foreach (Triangle triangle in sets.GetLabels ()) {
        if (GeometryExtensions.IntersectsTriangle (bounds, triangle)) {
          childSets.GetLabels ().Add (triangle);
        }
      }
    }
  }

  /// <summary>
  /// Top-level cells (height 0) are searched only if registered, while deeper cells are searched
  /// whenever the point lies within their bounds; on each path, removal stops at the first cell
  /// with an entry.
  /// </summary>
  void Erase (Vector32 point, RenderRect cell) {
    if (cell.Height () != 0 || _cells.IsPending (cell)) {
      if (PointSnapper.IsInsideBounds (point, _cells.ComputeBounds (cell))) {
        if (_cells.HasEntry (cell)) {
          _cells.GetValue (cell).GetElements ().Remove (point);
          return;
        }

        foreach (RenderRect child in TileGrid.Children3D (cell)) {
          Erase (point, child);
        }
      }
    }
  }

  void Erase (LineSegment segment, RenderRect cell) {
    if (cell.Height () != 0 || _cells.IsPending (cell)) {
      if (PointSnapper.IsInsideBounds (segment, _cells.ComputeBounds (cell))) {
        if (_cells.HasEntry (cell)) {
          _cells.GetValue (cell).GetLines ().Remove (segment);
          return;
        }

        foreach (RenderRect child in TileGrid.Children3D (cell)) {
          Erase (segment, child);
        }
      }
    }
  }

  void Erase (Triangle triangle, RenderRect cell) {
    if (cell.Height () != 0 || _cells.IsPending (cell)) {
      if (GeometryExtensions.IntersectsTriangle (_cells.ComputeBounds (cell), triangle)) {
        if (_cells.HasEntry (cell)) {
          _cells.GetValue (cell).GetLabels ().Remove (triangle);
          return;
        }

        foreach (RenderRect child in TileGrid.Children3D (cell)) {
          Erase (triangle, child);
        }
      }
    }
  }

  /// <summary>
  /// For a camera viewpoint (Color2), the function returns the tolerance times a factor derived
  /// from half the view width and ignores its first argument; otherwise it multiplies both
  /// arguments, e.g. (500, 0.006) gives 3.
  /// </summary>
  Func<double, double, double> CreateScaleFunc (IPoint viewpoint) {
    Color2 camera = viewpoint as Color2;
    if (camera == null) {
      return (a, b) => a * b;
    }

    Vector2D viewSize = camera.GetViewSize ();
    double scaleFactor = _converter.ToFloatZ (viewSize.GetX () * 0.5) * 2f;
    return (a, b) => b * scaleFactor;
  }

  /// <summary>
  /// Starts one pool task per entry-holding cell whose bounds the target ray hits, then blocks on
  /// each task's Result in scheduling order; an exception in a task surfaces there as
  /// AggregateException. Long segments and large triangles are then checked on this thread, and the
  /// combined list is ordered by priority.
  /// </summary>
  void ComputeSnapResults (Measurement2 target, IPoint viewpoint) {
    List<Task<List<Tuple<TimedSample, IFlagProvider2>>>> tasks = new List<Task<List<Tuple<TimedSample, IFlagProvider2>>>> ();
    Func<double, double, double> scale = CreateScaleFunc (viewpoint);
    foreach (RenderRect cell in _cells.GetPending ()) {
      ScheduleSnap (target, cell, tasks, scale);
    }

    List<Tuple<TimedSample, IFlagProvider2>> results = new List<Tuple<TimedSample, IFlagProvider2>> ();
    foreach (Task<List<Tuple<TimedSample, IFlagProvider2>>> task in tasks) {
      results.AddRange (task.Result);
    }

    foreach (LineSegment segment in _longSegments) {
      results.AddRange (SnapToSegment (segment, target, scale));
    }

    foreach (Triangle triangle in _largeTriangles) {
      results.AddRange (SnapToTriangle (triangle, target));
    }

    _snapResults = OrderByPriority (results);
  }

  /// <summary>
  /// A cell failing IsWithinBounds against the frustum is pruned with everything below it. In an
  /// entry-holding cell, points inside the frustum add their visible sources and segments crossing
  /// it add their visible boundaries; cells without an entry recurse into their children. The set
  /// keeps an owner reached through several cells only once.
  /// </summary>
  void CollectSelected (TetraFacets frustum, RenderRect cell, HashSet<IFlagProvider2> selected) {
    Envelope bounds = _cells.ComputeBounds (cell);
    if (!GeometryExtensions2.IsWithinBounds (frustum, bounds)) {
      return;
    }

    if (_cells.HasEntry (cell)) {
      TrackedElementSets sets = _cells.GetValue (cell);
      foreach (Vector32 point in sets.GetElements ()) {
        if (!GeometryExtensions2.IsPointInside (frustum, point)) {
          continue;
        }

        foreach (SourceWrapper source in _pointSources [point].Where (s => s.GetSource ().IsVisible)) {
          if (source.GetSource ().IsVisible) {
            selected.Add (source);
          }
        }
      }

      foreach (LineSegment segment in sets.GetLines ()) {
        if (GeometryExtensions2.IntersectsSegment (frustum, segment)) {
          foreach (BoundaryData boundary in _segmentBoundaries [segment].Where (b => b.GetInner ().IsVisible)) {
            selected.Add (boundary);
          }
        }
      }
    } else {
      foreach (RenderRect child in TileGrid.Children3D (cell)) {
        CollectSelected (frustum, child, selected);
      }
    }
  }

  /// <summary>
  /// Prunes by ray intersection with the cell's bounds, schedules SnapInCell for each entry-holding
  /// cell that is hit, and recurses into children of cells without an entry.
  /// </summary>
  void ScheduleSnap (Measurement2 target, RenderRect cell, IList<Task<List<Tuple<TimedSample, IFlagProvider2>>>> tasks, Func<double, double, double> scale) {
    if (GeometryExtensions.IntersectsRay (_cells.ComputeBounds (cell), target)) {
      if (_cells.HasEntry (cell)) {
        tasks.Add (Task.Run (() => SnapInCell (cell, target, scale)));
        return;
      }

      foreach (RenderRect child in TileGrid.Children3D (cell)) {
        ScheduleSnap (target, child, tasks, scale);
      }
    }
  }

  /// <summary>
  /// Runs on a pool task and only reads the shared dictionaries. A source takes part when it is
  /// visible or highlighted and uses its own scale as tolerance; owners are walked from last to
  /// first, so with equal times, later-added owners come first after the stable sort.
  /// </summary>
  List<Tuple<TimedSample, IFlagProvider2>> SnapInCell (RenderRect cell, Measurement2 target, Func<double, double, double> scale) {
    List<Tuple<TimedSample, IFlagProvider2>> results = new List<Tuple<TimedSample, IFlagProvider2>> ();
    TrackedElementSets sets = _cells.GetValue (cell);
    foreach (Vector32 point in sets.GetElements ()) {
      IList<SourceWrapper> sources = _pointSources [point];
      for (int i = sources.Count - 1; i >= 0; i--) {
        SourceWrapper source = sources [i];
        if (source.GetSource ().IsVisible || source.GetSource ().IsHighlighted ()) {
          float tolerance = source.GetSource ().GetScale ();
          TimedSample? snap = PointSnapper.FindSnapTarget (point, target, tolerance, scale);
          if (snap.HasValue) {
            results.Add (new Tuple<TimedSample, IFlagProvider2> (snap.Value, source));
          }
        }
      }
    }

    foreach (LineSegment segment in sets.GetLines ()) {
      results.AddRange (SnapToSegment (segment, target, scale));
    }

    foreach (Triangle triangle in sets.GetLabels ()) {
      results.AddRange (SnapToTriangle (triangle, target));
    }

    return results;
  }

  /// <summary>
  /// Visible or selected boundaries snap with twice their line width as tolerance, e.g. width 1.5
  /// gives 3 before scaling; owners are walked from last to first, as for points.
  /// </summary>
  List<Tuple<TimedSample, IFlagProvider2>> SnapToSegment (LineSegment segment, Measurement2 target, Func<double, double, double> scale) {
    List<Tuple<TimedSample, IFlagProvider2>> results = new List<Tuple<TimedSample, IFlagProvider2>> ();
    IList<BoundaryData> boundaries = _segmentBoundaries [segment];
    for (int i = boundaries.Count - 1; i >= 0; i--) {
      BoundaryData boundary = boundaries [i];
      if (boundary.GetInner ().IsVisible || boundary.GetInner ().IsSelected) {
        float tolerance = boundary.GetInner ().LineWidth * 2f;
        TimedSample? snap = PointSnapper.FindSnapTarget (segment, target, tolerance, scale);
        if (snap.HasValue) {
          results.Add (new Tuple<TimedSample, IFlagProvider2> (snap.Value, boundary));
        }
      }
    }

    return results;
  }

  /// <summary>
  /// Visible areas snap through FindNearestSnap with no tolerance or scale, called with the same
  /// triangle and target for each visible owner.
  /// </summary>
  List<Tuple<TimedSample, IFlagProvider2>> SnapToTriangle (Triangle triangle, Measurement2 target) {
    List<Tuple<TimedSample, IFlagProvider2>> results = new List<Tuple<TimedSample, IFlagProvider2>> ();
    IList<AreaDrawable> areas = _triangleAreas [triangle];
    for (int i = areas.Count - 1; i >= 0; i--) {
      AreaDrawable area = areas [i];
      if (area.IsVisible) {
        TimedSample? snap = PointSnapper.FindNearestSnap (triangle, target);
        if (snap.HasValue) {
          results.Add (new Tuple<TimedSample, IFlagProvider2> (snap.Value, area));
        }
      }
    }

    return results;
  }
}
