/*
 * Recycles nodes, shapes and rings through growable per-type pools, so repeated builds reuse
 * instances instead of allocating new ones. SetGridSize preallocates blank objects and then
 * rewinds every pool. Each Create call either overwrites the next stored object or makes a new one
 * and records it as handed out. After a Reset, objects handed out earlier are handed out again
 * with their fields overwritten, so callers must not keep references to them across a Reset.
 */
using System;

internal sealed class GeometryPools : IGeometryBuilder
{
  private Pool<SegmentNode> _pointsref;
  private Pool<LayoutNode> _edgesref;
  private Pool<Ring> _cornersref;

  public GeometryPools()
  {
    this._pointsref = new Pool<SegmentNode>(3);
    this._edgesref = new Pool<LayoutNode>(3);
    this._cornersref = new Pool<Ring>(3);
  }

  public void SetGridSize(int expectedPoints1cnt, int expectedEdges2cnt, int expectedCorners3cnt)
  {
    this._pointsref.Reserve(expectedPoints1cnt);
    this._edgesref.Reserve(expectedEdges2cnt);
    this._cornersref.Reserve(expectedCorners3cnt);

    var s_needMorePoints1cnt = this._pointsref.Count < expectedPoints1cnt;
    var s_needMoreEdges2cnt = this._edgesref.Count < expectedEdges2cnt;
    var s_needMoreCorners3cnt = this._cornersref.Count < expectedCorners3cnt;
    // Return both stores an item and counts it as taken. For example, expected 5 on an empty pool
    // ends with count 5 and taken 5, and the Reset below sets taken back to 0 so all five can be
    // handed out.
    while (s_needMorePoints1cnt)
    {
      this._pointsref.Return(new SegmentNode(0d, 0d, null));

      s_needMorePoints1cnt = this._pointsref.Count < expectedPoints1cnt;
    }

    while (s_needMoreEdges2cnt)
    {
      this._edgesref.Return(new LayoutNode((SegmentNode?)null));

      s_needMoreEdges2cnt = this._edgesref.Count < expectedEdges2cnt;
    }

    while (s_needMoreCorners3cnt)
    {
      this._cornersref.Return(new Ring((Point2D4?)null));

      s_needMoreCorners3cnt = this._cornersref.Count < expectedCorners3cnt;
    }

    this.Reset();
  }

  public void Reset()
  {
    this._pointsref.Reset();
    this._edgesref.Reset();
    this._cornersref.Reset();
  }

  public SegmentNode CreateNode(double xpos, double ypos)
  {
    if (this._pointsref.TryTake(out var s_point))
    {
      s_point.X = xpos;
      s_point.Y = ypos;
      // A reused node still holds its old link, so the link is cleared.
      s_point.link = null;

      return s_point;
    }

    s_point = new SegmentNode(xpos, ypos, null);
    this._pointsref.Return(s_point);

    return s_point;
  }

  public LayoutNode CreateShape(SegmentNode item, Ring owner)
  {
    if (this._edgesref.TryTake(out var s_edge))
    {
      s_edge.item = item;
      s_edge.owner = owner;
      // A reused shape keeps its old sibling and parent, so both are cleared.
      s_edge.sibling = null;
      s_edge.parent = null;

      // Only a reused shape whose ring has no Edge yet becomes that ring's Edge.
      if (owner != null && owner.Edge == null)
      {
        owner.Edge = s_edge;
      }

      return s_edge;
    }

    s_edge = new LayoutNode(item, owner);
    this._edgesref.Return(s_edge);

    return s_edge;
  }

  public Ring ResolveStyle(ScaledPoint point)
  {
    if (this._cornersref.TryTake(out var s_corner))
    {
      s_corner.Id = point.Index;
      s_corner.Anchor = point;
      s_corner.Edge = null;

      return s_corner;
    }

    // A new ring is stored as taken, so it is handed out again after the next Reset.
    s_corner = new Ring((Point2D4)point);
    this._cornersref.Return(s_corner);

    return s_corner;
  }

  /// <summary>
  /// Slots from 0 up to _count hold stored items, and the first _taken of them are handed out.
  /// Reset rewinds _taken only, so the objects stay for reuse.
  /// </summary>
  private sealed class Pool<T0> where T0 : class
  {
    private int _taken;
    private int _count;
    private T0[] _items;

    public Pool(int capacity = 3)
    {
      this._taken = 0;
      this._count = 0;
      this._items = new T0[capacity];
    }

    public Pool(T0[] items)
    {
      this._taken = 0;
      this._count = 0;
      this._items = items;
    }

    public int Count => this._count;

    public int GetCapacity()
    {
      return this._items.Length;
    }

    public void Reserve(int capacity)
    {
      this.EnsureCapacity(capacity);
    }

    public bool TryTake(out T0 item)
    {
      if (this._taken < this._count)
      {
        item = this._items[this._taken++];
        return true;
      }

      item = default(T0);
      return false;
    }

    /// <summary>
    /// When the array is full it doubles, for example from 3 to 6 slots.
    /// </summary>
    public void Return(T0 item)
    {
      var capacity = this._items.Length;
      if (capacity <= this._count)
      {
        this.EnsureCapacity(2 * capacity);
      }

      this._items[this._count++] = item;
      this._taken++;
    }

    public void Reset()
    {
      this._taken = 0;
    }

    private void EnsureCapacity(int capacity)
    {
      if (capacity > this._count)
      {
        Array.Resize(ref this._items, capacity);
      }
    }
  }
}
