/*
 * Holds one measurement: two optional indexes, a position, a size and a Guid key, all fixed at
 * construction, plus one dirty flag. The dirty flag is the only value that can change afterwards,
 * through SetDirty.
 */
using System;

internal sealed class MeasurementRecord2
{
  /// <summary>
  /// Either index may be null, and its getter returns it unchanged.
  /// </summary>
  private readonly int? _firstIndex;
  private readonly int? _secondIndex;
  private readonly double _x;
  private readonly double _y;
  private readonly double _z;
  private readonly double _width;
  private readonly double _height;
  private readonly double _depth;
  private bool _isDirty;
  private readonly Guid _key;

  public MeasurementRecord2(int? firstIndex, int? secondIndex, double x, double y, double z, double width, double height, double depth, bool isDirty, Guid key)
  {
    _firstIndex = firstIndex;
    _secondIndex = secondIndex;
    _x = x;
    _y = y;
    IsDirty = isDirty;
    _key = key;
    _z = z;
    _width = width;
    _height = height;
    _depth = depth;
  }

  public int? GetFirstIndex()
    { return _firstIndex; }

  public int? GetSecondIndex()
    { return _secondIndex; }

  public double GetX()
    { return _x; }

  public double GetY()
    { return _y; }

  public double GetZ()
    { return _z; }

  public double GetWidth()
    { return _width; }

  public double GetHeight()
    { return _height; }

  public double GetDepth()
    { return _depth; }

  public bool IsDirty
  {
    get { return _isDirty; }
    // The setter is private, so the dirty flag changes only in the constructor and through
    // SetDirty.
    private set { _isDirty = value; }
  }

  public Guid GetKey()
    { return _key; }

  public void SetDirty(bool isDirty)
    { IsDirty = isDirty; }
}
