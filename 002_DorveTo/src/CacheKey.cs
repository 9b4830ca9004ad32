using System;

/// <summary>
/// The key of one tile of a tiled cache: its column and row. Two keys are equal when both match.
/// </summary>
internal readonly struct CacheKey : IEquatable<CacheKey>
{
    private readonly int _x;

    private readonly int _y;

    public CacheKey(int x, int y)
    {
        _x = x;
        _y = y;
    }

    public bool Equals(CacheKey other) => _x == other._x && _y == other._y;

    public override bool Equals(object obj) => obj is CacheKey other && Equals(other);

    public override int GetHashCode() => unchecked((_x * 397) ^ _y);
}
