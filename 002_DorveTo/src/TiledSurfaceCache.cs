using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// Serves surface values from square tiles, each built on first use and then kept in an LRU cache
/// keyed by tile index. Every read runs under _lock.
/// </summary>
internal sealed class TiledSurfaceCache : IMeasurementSource, IDisposable
{
    private readonly Subject<TiledSurfaceCache> _disposedSubject = new Subject<TiledSurfaceCache>();
    private readonly object _lock = new object();
    private readonly int _surfaceBlockSize;
    private readonly int _voxelBlockSize;
    private readonly List<IEventSubscriber> _voxelStacks;
    private readonly ICache<ElevationGrid> _voxelStackCache;
    private readonly int? _id;
    private readonly IObservable<TiledSurfaceCache> _disposedObservable;
    private bool _isDisposed;

    private CoordinateSystemAxisX _surfaceAxisX;
    private CoordinateSystemAxisY _surfaceAxisY;
    private double _surfaceElevation;
    private double _surfaceInterval;

    public TiledSurfaceCache(int? id, ItemEntry other, int voxelBlockSize = 100, int surfaceBlockSize = 128)
    {
        _id = id;
        _surfaceBlockSize = surfaceBlockSize;
        _voxelBlockSize = voxelBlockSize;
        _voxelStackCache = new LruCache<ElevationGrid>(_voxelBlockSize);
        _voxelStacks = new List<IEventSubscriber>();
        _disposedObservable = _disposedSubject;
        _isDisposed = false;

        if (other != null)
        {
            // Reads need a configured surface with a positive interval, because the tile width is
            // derived from it.
            Reconfigure(other);
        }
    }

    public IObservable<TiledSurfaceCache> GetChangeStream()
    {
        return _disposedObservable;
    }

    public int? GetOptionalIndex()
    {
        return _id;
    }

    /// <summary>
    /// Returns the tile size in cells (128 by default).
    /// </summary>
    int IMeasurementSource.GetFirstIndex()
    {
        return _surfaceBlockSize;
    }

    int IMeasurementSource.GetLastIndex()
    {
        return _voxelBlockSize;
    }

    double IMeasurementSource.GetCurrentValue()
    {
        return _surfaceInterval;
    }

    double IMeasurementSource.ComputeRangeValue(double x, double y)
    {
        lock (_lock)
        {
            ThrowIfDisposed();

            return GetSurfaceValue(x, y);
        }
    }

    double IMeasurementSource.ComputeValue(Point2D xy)
    {
        lock (_lock)
        {
            ThrowIfDisposed();

            return GetSurfaceValue(xy.X, xy.Y);
        }
    }

    double? IMeasurementSource.ComputeValueOrNull(Point2D coordinate)
    {
        lock (_lock)
        {
            ThrowIfDisposed();

            // With nan false, no-data cells come back raw. Grids here are built with -99999 as
            // their no-data value, and that value is mapped to null.
            var value = GetSurfaceValue(coordinate.X, coordinate.Y, false);

            if (value == -99999d)
            {
                return null;
            }

            return value;
        }
    }

    /// <summary>
    /// Only the surface lookup is locked. The vector is built after the lock is released.
    /// </summary>
    Vector32 IMeasurementSource.GetCoordinateWithValue(double x, double y)
    {
        double value;

        lock (_lock)
        {
            ThrowIfDisposed();

            value = GetSurfaceValue(x, y);
        }

        return new Vector32(x, y, value);
    }

    Vector32 IMeasurementSource.GetCoordinateWithValue(Point2D coordinate)
    {
        var x = coordinate.X;
        var y = coordinate.Y;
        double value;

        lock (_lock)
        {
            ThrowIfDisposed();

            value = GetSurfaceValue(x, y);
        }

        return new Vector32(x, y, value);
    }

    ElevationGrid IMeasurementSource.GetSampleAt(Rectangle2 extent, int gridSize)
    {
        lock (_lock)
        {
            ThrowIfDisposed();

            return VoxelStack(extent, gridSize, gridSize);
        }
    }

    ElevationGrid IMeasurementSource.GetSampleBlock(Rectangle2 extent, int rows, int columns)
    {
        lock (_lock)
        {
            ThrowIfDisposed();

            // Columns go in as width and rows as height, so the argument order is swapped on
            // purpose.
            return VoxelStack(extent, columns, rows);
        }
    }

    /// <summary>
    /// Observers get the instance before its cache is disposed and before it is flagged. This runs
    /// outside _lock.
    /// </summary>
    void IDisposable.Dispose()
    {
        _disposedSubject.OnNext(this);
        _voxelStackCache.Dispose();
        _isDisposed = true;
    }

    /// <summary>
    /// Cached tiles were built from the previous settings, so they are dropped. The old subscribers
    /// are owned here and are disposed. With a null surface, the old settings stay and there are no
    /// subscribers.
    /// </summary>
    public void Reconfigure(ItemEntry surface)
    {
        lock (_lock)
        {
            ThrowIfDisposed();

            _voxelStackCache.Clear();

            foreach (var voxel in _voxelStacks)
            {
                voxel.Dispose();
            }

            _voxelStacks.Clear();
            if (surface != null)
            {
                _surfaceInterval = surface.SurfaceInterval();
                _surfaceElevation = surface.SurfaceElevation();
                _surfaceAxisX = surface.AxisX();
                _surfaceAxisY = surface.AxisY();
                _voxelStacks.AddRange(surface.Subscribers().Invoke());
            }
        }
    }

    private void ThrowIfDisposed()
    {
        if (_isDisposed)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973136819));
        }
    }

    /// <summary>
    /// Tile width is block size times interval. With 128 cells at 0.5, the width is 64. Floor keeps
    /// negatives in the right tile: x = -10 gives key -1, which spans -64 to 0.
    /// </summary>
    private double GetSurfaceValue(double x, double y, bool nan = true)
    {
        var gridWidth = _surfaceBlockSize * _surfaceInterval;
        var keyX = (int) Math.Floor(x / gridWidth);
        var keyY = (int) Math.Floor(y / gridWidth);
        var key = new CacheKey(keyX, keyY);
        var block = _voxelStackCache.GetCachedValue(key);

        if (block == null)
        {
            var gridX1 = keyX * gridWidth;
            var gridX2 = gridX1 + gridWidth;
            var gridY1 = keyY * gridWidth;
            var gridY2 = gridY1 + gridWidth;

            var extent = new Rectangle2(gridX1, gridY1, gridX2, gridY2);
            block = VoxelStack(extent, _surfaceBlockSize, _surfaceBlockSize);
            _voxelStackCache.AddCachedValue(key, block);
        }

        var value = GridExtensions.Interpolate(block, x, y);

        // With nan true, no-data cells are replaced by the grid's not-assigned surface value.
        if (nan && value == block.NotAssignedValue())
        {
            return block.NotAssignedSurface();
        }

        return value;
    }

    /// <summary>
    /// Every cell starts at -99999. Each subscriber then writes into the builder, and the loop
    /// stops early once the builder reports empty.
    /// </summary>
    private ElevationGrid VoxelStack(Rectangle2 extent, int gridWidth, int gridHeight)
    {
        var surfaceElevation = (float) _surfaceElevation;
        var nan = -99999f;
        var result = GridCache.CreateFloatGrid(nan, gridWidth, gridHeight);
        var functions = new Func<float, float>[gridWidth, gridHeight];

        var stackBuilder = new ProjectionGrid(result, functions, nan, surfaceElevation, extent, _surfaceAxisX, _surfaceAxisY);

        foreach (var voxel in _voxelStacks)
        {
            voxel.Accept(stackBuilder);

            if (stackBuilder.IsEmpty())
            {
                break;
            }
        }

        // Per-cell functions are applied only after all subscribers have run, and each is
        // evaluated at the surface elevation. Cells without a function keep whatever the builder
        // wrote.
        if (stackBuilder.Index() > 0)
        {
            for (var i = 0; i < gridWidth; i++)
            {
                for (var j = 0; j < gridHeight; j++)
                {
                    var function = functions[i, j];

                    if (function != null)
                    {
                        result[i, j] = function(surfaceElevation);
                    }
                }
            }
        }

        return new ElevationGrid(result, (float) _surfaceElevation, nan, extent, _surfaceAxisX, _surfaceAxisY);
    }
}
