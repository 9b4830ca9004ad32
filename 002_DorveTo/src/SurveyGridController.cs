/*
 * Tracks the horizontal extent and elevation range of the current document, grows them as data is
 * added, and derives a power-of-two tile grid and axis scale vectors from them. Every change to
 * the extent goes through the two Extend overloads. The ICoordinateSystemTarget members call
 * Extend to apply the change, while the CanInclude members call it as a dry run that only reports
 * whether the data would fit. An applied change runs UpdateTiles, which recomputes the level, tile
 * index range, tiles and tile bounds, and then raises _changed and _extentChanged. Setting the
 * coordinate system recomputes only the scale vectors, while Reset and Clear discard all state and
 * notify every subject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// Keeps the extent, the elevation range and the tile grid of the current document.
/// </summary>
internal sealed class SurveyGridController : IBoundsProvider, ICoordinateSystemTarget, IDocumentModel, AnnotationSource {

    #region Fields

    private readonly ICoordinateSystemService _coordinateSystemService;

    private readonly ICoordinateSystemFactory2 _factory;

    /// <summary>
    /// Emits true or false each time _extentChanged switches between a non-null and a null extent;
    /// repeated values are suppressed.
    /// </summary>
    private readonly IObservable<bool> _hasExtent;

    /// <summary>
    /// Tile level chosen by CalculateLevel; tile edge length is _maxTileSize / 2^_level.
    /// </summary>
    private int _level;

    private int _maxLevel;

    /// <summary>
    /// Inclusive tile index range covering the extent at _level, floored so negative coordinates
    /// map to negative indices.
    /// </summary>
    private int _minTileX;

    private int _maxTileX;

    private int _minTileY;

    private int _maxTileY;

    /// <summary>
    /// Lower-left corner of the first tile grid computed after a Reset; it is kept while the extent
    /// later grows.
    /// </summary>
    private Vector33? _origin;

    private Vector33? _inverseScale;

    private Vector33? _scale;

    private IEnumerable<VersionTriple> _tiles;

    /// <summary>
    /// Union of the bounds of all tiles in _tiles, so it covers the extent rounded outward to whole
    /// tiles.
    /// </summary>
    private Rectangle2 _tileBounds;

    private double _minTileSize;

    private double _maxTileSize;

    /// <summary>
    /// Horizontal extent in document units; null means no data has been included yet.
    /// </summary>
    private Rectangle2 _extent;

    /// <summary>
    /// Elevation range; stays null when the extent was set only from 2D rectangles.
    /// </summary>
    private double? _minZ;

    private double? _maxZ;

    private CompoundCoordinateSystem _coordinateSystem;

    /// <summary>
    /// Subjects keep no values, so subscribers only see notifications raised after they subscribe.
    /// </summary>
    private readonly Subject<ObservableBoolean> _changed = new Subject<ObservableBoolean>();

    private readonly Subject<CompoundCoordinateSystem> _coordinateSystemChanged = new Subject<CompoundCoordinateSystem>();

    private readonly Subject<Rectangle2> _extentChanged = new Subject<Rectangle2>();

    #endregion

    #region Life cycle

    /// <summary>
    /// Initializes an instance of the <see cref="SurveyGridController" /> class.
    /// </summary>
    /// <param name="coordinateSystemService">The coordinate system service.</param>
    /// <param name="factory">The factory that opens the data sources.</param>
    public SurveyGridController(
        ICoordinateSystemService coordinateSystemService,
        ICoordinateSystemFactory2 factory) {

        _coordinateSystemService = coordinateSystemService;
        _factory = factory;

        _tiles = new List<VersionTriple>();
        _tileBounds = new Rectangle2(0d, 0d, 0d, 0d);

        // Gives _scale and _inverseScale values before any coordinate system is set; GetPatternC
        // depends on this.
        UpdateScale();

        _hasExtent = _extentChanged
                     .Select(extent => extent != null)
                     .DistinctUntilChanged();
    }

    #endregion

    #region Public

    public double GetMinY() {

        // Falls back to 0 when no elevation has been recorded.
        return _minZ.GetValueOrDefault();
    }

    public double ElevationCeiling() {

        // Without a recorded maximum elevation, 400 is used as the ceiling.
        return _maxZ ?? 400d;
    }

    public double ElevationFloor() {

        return GetMinY();
    }

    /// <summary>
    /// Combines the horizontal extent with the floor and ceiling elevations, or returns null before
    /// any extent exists; UpdateTiles relies on this being non-null.
    /// </summary>
    public Envelope GetOptions() {

        if (_extent == null) {

            return null;
        }

        return new Envelope(
            _extent.GetMinX(),
            _extent.GetMinY(),
            GetMinY(),
            _extent.GetMaxX(),
            _extent.GetMaxY(),
            ElevationCeiling());
    }

    public double ToleranceMeters() {

        return GetTolerance();
    }

    #endregion

    #region Interface: IDocumentModel

    CompoundCoordinateSystem IDocumentModel.GetCoordinateSystem() {

        return _coordinateSystem;
    }

    IObservable<CompoundCoordinateSystem> IDocumentModel.ForCoordinateSystemChanged() {

        // Each subscription skips consecutive notifications that carry the same coordinate system.
        return _coordinateSystemChanged.DistinctUntilChanged();
    }

    CoordinateSystemAxisX IDocumentModel.GetAxisX() {

        var coordinateSystem = _coordinateSystem;
        if (coordinateSystem == null) {

            // With no coordinate system, the axis enum's default value is returned, whereas
            // GetAxisY falls back to Northing explicitly.
            return default(CoordinateSystemAxisX);
        }

        return coordinateSystem.HorizontalCs.AxisX;
    }

    CoordinateSystemAxisY IDocumentModel.GetAxisY() {

        var coordinateSystem = _coordinateSystem;
        if (coordinateSystem == null) {

            return CoordinateSystemAxisY.Northing;
        }

        return coordinateSystem.HorizontalCs.AxisY;
    }

    bool IDocumentModel.HasExtent() {

        return _extent != null;
    }

    IObservable<ObservableBoolean> IDocumentModel.ForChanged() {

        return _changed;
    }

    IObservable<bool> IDocumentModel.ForHasExtent() {

        return _hasExtent;
    }

    double IDocumentModel.GetMaximumExtent() {

        return 250000d;
    }

    /// <summary>
    /// Null input counts as includable; otherwise the points' bounds go through Extend with apply
    /// false, which only checks the size limits and changes nothing.
    /// </summary>
    bool IDocumentModel.CanInclude(Point2D[] points) {

        if (points == null) {

            return true;
        }

        Rectangle2 bounds = GeometryExtensions.BoundsOf((IReadOnlyList<Point2D>)points);

        return Extend(bounds, false, out _);
    }

    bool IDocumentModel.CanInclude(Vector32[] points) {

        if (points == null) {

            return true;
        }

        Envelope bounds = GeometryExtensions.BoundsOf((IReadOnlyList<Vector32>)points);

        return Extend(bounds, false, out _);
    }

    bool IDocumentModel.CanIncludeElevation(string path) {

        // Uses the document's coordinate system, or the one read from the file when the document
        // has none yet.
        var coordinateSystem = ResolveCoordinateSystem(path);

        using (IElevationGrid grid = _factory.CreateCoordinateSystem(path, coordinateSystem, 0f)) {

            Envelope bounds = grid.GetBounds();
            // A grid without bounds cannot be placed, so it is rejected; the using block disposes
            // the grid on every path.
            if (bounds == null) {

                return false;
            }

            return Extend(bounds, false, out _);
        }
    }

    bool IDocumentModel.CanIncludeRaster(string path) {

        var coordinateSystem = ResolveCoordinateSystem(path);

        using (IRasterSource raster = _factory.CreateCompoundCoordinateSystem(path, coordinateSystem?.HorizontalCs)) {

            Rectangle2 bounds = raster.GetValue(string.Empty);
            if (bounds == null) {

                return false;
            }

            return Extend(bounds, false, out _);
        }
    }

    #endregion

    #region Interface: IBoundsProvider

    IObservable<ObservableBoolean> IBoundsProvider.ObserveVisibility() {

        return _changed;
    }

    double IBoundsProvider.GetMinX() {

        return ElevationFloor();
    }

    int IBoundsProvider.GetRowCount() {

        return _level;
    }

    int IBoundsProvider.GetColumnCount() {

        return _maxLevel;
    }

    double IBoundsProvider.GetRadius() {

        return _maxTileSize;
    }

    IEnumerable<VersionTriple> IBoundsProvider.GetItems() {

        return _tiles;
    }

    double IBoundsProvider.GetMinY() {

        return GetMinY();
    }

    double IBoundsProvider.GetCellSize() {

        return ElevationCeiling();
    }

    Vector33 IBoundsProvider.GetPatternA() {

        // Before the first extent is applied the origin is null, so (1, 1, 1) is returned.
        return _origin ?? new Vector33(1d, 1d, 1d);
    }

    Vector33 IBoundsProvider.GetPatternB() {

        return _inverseScale ?? new Vector33(1d, 1d, 1d);
    }

    Vector33 IBoundsProvider.GetPatternC() {

        // UpdateScale already runs in the constructor, so the nullable always has a value here.
        return _scale.Value;
    }

    Rectangle2 IBoundsProvider.GetCursor() {

        return _tileBounds;
    }

    double IBoundsProvider.GetValueAt(int level) {

        // Each level halves the edge length; for example, level 3 gives _maxTileSize / 8.
        return _maxTileSize / Math.Pow(2d, level);
    }

    #endregion

    #region Interface: ICoordinateSystemTarget

    void ICoordinateSystemTarget.SetCoordinateSystem(CompoundCoordinateSystem coordinateSystem) {

        // Only a differing system triggers work; UpdateScale changes the scale vectors, but tiles
        // and origin are not recomputed here.
        if (coordinateSystem != _coordinateSystem) {

            _coordinateSystem = coordinateSystem;

            UpdateScale();

            _coordinateSystemChanged.OnNext(coordinateSystem);
        }
    }

    void ICoordinateSystemTarget.Reset() {

        Reset();
    }

    bool ICoordinateSystemTarget.ContainsExtent(Envelope envelope, out bool changed) {

        return Extend(envelope, true, out changed);
    }

    bool ICoordinateSystemTarget.ContainsExtent(Rectangle2 rectangle, out bool changed) {

        return Extend(rectangle, true, out changed);
    }

    #endregion

    #region Interface: AnnotationSource

    void AnnotationSource.Clear() {

        Reset();
    }

    #endregion

    #region Private

    /// <summary>
    /// Counts halvings of minTileSize until it no longer exceeds tolerance, then clamps the result
    /// to 12..17. For example, tolerance 0.01 and size 163.84 reach 0.01 after 14 halvings, and 14
    /// stays within the bounds.
    /// </summary>
    private static int CalculateMaxLevel(double tolerance, double minTileSize) {

        var size = minTileSize;
        var level = 0;

        while (size > tolerance) {

            level++;
            size /= 2d;
        }

        return Math.Min(Math.Max(level, 12), 17);
    }

    /// <summary>
    /// Halves the tile size while the larger side of bounds is still smaller than it, stopping at
    /// maxLevel. For example, with 20971.52 and a 3000-wide extent, it passes 10485.76, 5242.88 and
    /// 2621.44 and returns 3, the first level whose tile is not larger than the extent.
    /// </summary>
    private static int CalculateLevel(Rectangle2 bounds, int maxLevel, double maxTileSize) {

        var level = 0;

        for (double tileSize = maxTileSize, size = Math.Max(bounds.GetWidth(), bounds.GetHeight());
             size < tileSize && level < maxLevel;
             level++, tileSize /= 2d) {
        }

        return level;
    }

    /// <summary>
    /// Widens each dimension of zero size by 1 unit on both sides, so a single point becomes a
    /// 2x2x2 box and later sizes and levels are never computed from zero.
    /// </summary>
    private static Envelope Inflate(Envelope envelope) {

        var minX = envelope.GetMinX();
        var minY = envelope.GetMinY();
        var minZ = envelope.GetMinZ();
        var maxX = envelope.GetMaxX();
        var maxY = envelope.GetMaxY();
        var maxZ = envelope.GetMaxZ();
        var margin = 1d;

        if (envelope.GetWidth() == 0d) {

            minX -= margin;
            maxX += margin;
        }

        if (envelope.GetHeight() == 0d) {

            minY -= margin;
            maxY += margin;
        }

        if (envelope.GetDepth() == 0d) {

            minZ -= margin;
            maxZ += margin;
        }

        return new Envelope(minX, minY, minZ, maxX, maxY, maxZ);
    }

    private static Rectangle2 Inflate(Rectangle2 rectangle) {

        var minX = rectangle.GetMinX();
        var minY = rectangle.GetMinY();
        var maxX = rectangle.GetMaxX();
        var maxY = rectangle.GetMaxY();
        var margin = 1d;

        if (rectangle.GetWidth() == 0d) {

            minX -= margin;
            maxX += margin;
        }

        if (rectangle.GetHeight() == 0d) {

            minY -= margin;
            maxY += margin;
        }

        return new Rectangle2(minX, minY, maxX, maxY);
    }

    /// <summary>
    /// Clears extent, elevation, origin, tiles and coordinate system, recomputes the scale with
    /// unit directions, and notifies all three subjects. _hasExtent emits false if an extent
    /// existed.
    /// </summary>
    private void Reset() {

        _origin = null;
        _tiles = new List<VersionTriple>();
        _tileBounds = new Rectangle2(0d, 0d, 0d, 0d);
        _extent = null;
        _minZ = null;
        _maxZ = null;
        _coordinateSystem = null;

        UpdateScale();

        _coordinateSystemChanged.OnNext(_coordinateSystem);
        _extentChanged.OnNext(null);
        _changed.OnNext(ObservableBoolean.Default);
    }

    /// <summary>
    /// Builds one tile per (x, y) pair in the inclusive index ranges at the current level, so a
    /// range of 0..1 by 0..1 yields four tiles.
    /// </summary>
    private IEnumerable<VersionTriple> CreateTiles() {

        var maxTileX = _maxTileX;
        var maxTileY = _maxTileY;
        var level = _level;

        var tiles = new List<VersionTriple>();

        for (var x = _minTileX; x <= maxTileX; x++) {

            for (var y = _minTileY; y <= maxTileY; y++) {

                var tile = new VersionTriple(x, y, level);

                tiles.Add(tile);
            }
        }

        return tiles;
    }

    private bool IsWithinLimits(Envelope envelope) {

        if (!IsWithinLimits(GeometryExtensions.Footprint(envelope))) {

            return false;
        }

        // Elevations are compared in raw document units and must stay within -30000..30000.
        if (envelope.GetMinZ() < -30000d || envelope.GetMaxZ() > 30000d) {

            return false;
        }

        return true;
    }

    /// <summary>
    /// The larger side, converted from the document's length unit to meters, must be below 250000,
    /// the same value reported by GetMaximumExtent.
    /// </summary>
    private bool IsWithinLimits(Rectangle2 rectangle) {

        var unit = GetLengthUnit();
        var size = Math.Max(rectangle.GetWidth(), rectangle.GetHeight());

        return MeasurementSystemHelper.ConvertTo(unit, LengthUnit.Meter, size) < 250000d;
    }

    /// <summary>
    /// The Y component is negated, so with no coordinate system and factor f the scale is (f, -f,
    /// f); axis directions flip the X and Y signs, and _inverseScale uses 1/f with the same signs.
    /// </summary>
    private void UpdateScale() {

        var factor = MeasurementSystemHelper.GetLengthToDefaultConversionFactor(GetLengthUnit());
        var inverse = 1d / factor;

        var directionX = _coordinateSystem == null
                             ? 1d
                             : CoordinateSystemFacade.Direction(_coordinateSystem.HorizontalCs.AxisX);

        var directionY = _coordinateSystem == null
                             ? 1d
                             : CoordinateSystemFacade.Direction(_coordinateSystem.HorizontalCs.AxisY);

        _scale = new Vector33(factor * directionX, -factor * directionY, factor);
        _inverseScale = new Vector33(inverse * directionX, -inverse * directionY, inverse);
    }

    /// <summary>
    /// Precondition: _extent is set, since GetOptions returns null otherwise. The tile sizes are
    /// given in meters and converted to the document unit.
    /// </summary>
    private void UpdateTiles() {

        var extent = GetOptions();
        var unit = GetLengthUnit();

        _minTileSize = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, unit, 163.84);
        _maxTileSize = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, unit, 20971.52);

        _maxLevel = CalculateMaxLevel(ToleranceMeters(), _minTileSize);
        _level = CalculateLevel(GeometryExtensions.Footprint(extent), _maxLevel, _maxTileSize);

        // For example, level 3 with a max of 20971.52 gives tiles of 2621.44, so an extent from x
        // 1000 to 4000 covers indices 0 to 1.
        var tileSize = _maxTileSize / Math.Pow(2d, _level);

        _minTileX = (int)Math.Floor(extent.GetMinX() / tileSize);
        _maxTileX = (int)Math.Floor(extent.GetMaxX() / tileSize);
        _minTileY = (int)Math.Floor(extent.GetMinY() / tileSize);
        _maxTileY = (int)Math.Floor(extent.GetMaxY() / tileSize);

        _tiles = CreateTiles();

        var tileBounds = _tiles
                         .Select(tile => TileGrid.ToBounds2D(tile, _maxTileSize))
                         .ToList();

        _tileBounds = GeometryExtensions.UnionAll(tileBounds.ToArray());

        // The origin is only assigned while it is null, which holds after construction or Reset,
        // so later growth keeps tile coordinates anchored to the first grid.
        if (!_origin.HasValue || !_inverseScale.HasValue || !_scale.HasValue) {

            var originZ = extent.GetMinZ();
            var originX = _minTileX * tileSize;
            var originY = _minTileY * tileSize;

            _origin = new Vector33(originX, originY, originZ);
        }

        _changed.OnNext(ObservableBoolean.Default);
    }

    /// <summary>
    /// Returns false, changing nothing, when the envelope or the grown extent would break the size
    /// limits. Otherwise it returns true and sets changed if the extent or elevation would grow;
    /// changed is set even in a dry run where apply is false.
    /// </summary>
    private bool Extend(Envelope envelope, bool apply, out bool changed) {

        changed = false;

        if (_extent == null) {

            // Only the first envelope is inflated; later ones are unioned as given.
            envelope = Inflate(envelope);

            var footprint = GeometryExtensions.Footprint(envelope);

            if (!IsWithinLimits(envelope)) {

                return false;
            }

            if (apply) {

                _extent = footprint;
                _minZ = envelope.GetMinZ();
                // Keeps the ceiling strictly above the floor, at least 1 unit higher.
                _maxZ = envelope.GetMaxZ() <= envelope.GetMinZ() ? envelope.GetMinZ() + 1d : envelope.GetMaxZ();
            }

            changed = true;

        } else {

            // The incoming envelope is checked on its own, so its elevation limits apply, before
            // the union is checked for size.
            if (!IsWithinLimits(envelope)) {

                return false;
            }

            var footprint = GeometryExtensions.Footprint(envelope);
            var union = GeometryExtensions.UnionWith(_extent, new[] { footprint });

            if (!IsWithinLimits(union)) {

                return false;
            }

            if (union != _extent) {

                if (apply) {

                    _extent = union;
                }

                changed = true;
            }

            // Floor and ceiling grow independently; either one alone is enough to count as a
            // change.
            if (!_minZ.HasValue || envelope.GetMinZ() < _minZ.Value) {

                if (apply) {

                    _minZ = envelope.GetMinZ();
                }

                changed = true;
            }

            if (!_maxZ.HasValue || envelope.GetMaxZ() > _maxZ.Value) {

                if (apply) {

                    _maxZ = envelope.GetMaxZ() <= envelope.GetMinZ() ? envelope.GetMinZ() + 1d : envelope.GetMaxZ();
                }

                changed = true;
            }
        }

        // Tiles are rebuilt before the extent is published, so subscribers of _extentChanged see a
        // consistent grid.
        if (apply && changed) {

            UpdateTiles();

            _extentChanged.OnNext(_extent);
        }

        return true;
    }

    /// <summary>
    /// Same flow as the envelope overload without elevation: after a first rectangle, _minZ and
    /// _maxZ stay null, so the floor is 0 and the ceiling is 400.
    /// </summary>
    private bool Extend(Rectangle2 rectangle, bool apply, out bool changed) {

        changed = false;

        if (_extent == null) {

            rectangle = Inflate(rectangle);

            if (!IsWithinLimits(rectangle)) {

                return false;
            }

            if (apply) {

                _extent = rectangle;
            }

            changed = true;

        } else {

            var union = GeometryExtensions.UnionWith(_extent, new[] { rectangle });

            if (!IsWithinLimits(union)) {

                return false;
            }

            if (union != _extent) {

                if (apply) {

                    _extent = union;
                }

                changed = true;
            }
        }

        if (apply && changed) {

            UpdateTiles();

            _extentChanged.OnNext(_extent);
        }

        return true;
    }

    /// <summary>
    /// The tolerance is 0.01 meters, converted to the document unit when a coordinate system
    /// exists; if there is none or the conversion throws, 0.01 is returned unconverted.
    /// </summary>
    private double GetTolerance() {

        var tolerance = 0.01;

        try {

            if (_coordinateSystem != null) {

                var unit = GetLengthUnit();

                tolerance = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, unit, tolerance);
            }

        } catch (Exception) {
        }

        return tolerance;
    }

    private LengthUnit GetLengthUnit() {

        // Missing coordinate system or measurement system yields the LengthUnit enum's default
        // value.
        var measurementSystem = _coordinateSystem?.HorizontalCs?.MeasurementSystem;

        LengthUnit? unit = measurementSystem.HasValue
                               ? MeasurementSystemFacade.DefaultLengthUnit(measurementSystem.GetValueOrDefault())
                               : (LengthUnit?)null;

        return unit.GetValueOrDefault();
    }

    private CompoundCoordinateSystem ResolveCoordinateSystem(string path) {

        // Without a document system, the horizontal system is read from the file's properties and
        // given an ellipsoidal height; the result can be null.
        if (_coordinateSystem == null) {

            using (IPropertyBag properties = _factory.CreateHorizontalSystem(path, null)) {

                var horizontal = _coordinateSystemService.GetHorizontalSystem(properties);

                return horizontal == null
                           ? null
                           : CoordinateSystemFacade.WithEllipsoidalHeight(horizontal);
            }
        }

        return _coordinateSystem;
    }

    #endregion
}
