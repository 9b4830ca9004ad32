/*
 * Sorts VisibilityState items into a list of render buffers and draws them as OpenGL points.
 * Attach adds an item to the last buffer and opens a new buffer once that one is full. It records
 * each item's buffer index in a dictionary so Detach can find the item again. Clear is the draw
 * pass: it binds the texture and program, enables five vertex attributes, and draws each non-empty
 * buffer. Reset moves the current buffers to a retired list and starts a fresh one; Deactivate
 * later disposes the retired buffers.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class MeshBufferRenderer : IListenerRegistry, IFlagSetter2
{
  private readonly IVersionComparer _versionComparer;
  private readonly IGridCellInfo _gridCellInfo;
  private readonly IList<IIndexedCollection> _buffers;
  private readonly Dictionary<VisibilityState, int> _bufferIndexByItem;
  /// <summary>
  /// Set only by SetActive and passed to UseProgram in Clear; it stays 0 until SetActive runs.
  /// </summary>
  private int _program;
  private List<IIndexedCollection> _retiredBuffers;

  public MeshBufferRenderer(IVersionComparer versionComparer, IGridCellInfo gridCellInfo)
  {
    _versionComparer = versionComparer;
    _gridCellInfo = gridCellInfo;
    _buffers = new List<IIndexedCollection>();
    _bufferIndexByItem = new Dictionary<VisibilityState, int>();
    // After this call there is always at least one buffer, which Attach relies on when it reads
    // the last one.
    Reset();
  }

  void IFlagSetter2.SetActive(bool active)
  {
    // When active, the program comes from two resolved sources with a null third; when inactive,
    // it comes from three.
    if (active)
      _program = _versionComparer.CompareVersions(StringResolver.ResolveString(-1973130442), StringResolver.ResolveString(-1973130702), null);
    else
      _program = _versionComparer.CompareVersions(StringResolver.ResolveString(-1973130023), StringResolver.ResolveString(-1973130347), StringResolver.ResolveString(-1973130429));

    ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973130089));
  }

  void IListenerRegistry.Attach(VisibilityState item)
  {
    var index = _buffers.Count - 1;
    var buffer = _buffers[index];
    // A buffer holding exactly 25000 items still takes one more, so each buffer ends at 25001. For
    // example, the item that arrives when the count is 25001 opens a new buffer.
    if (buffer.Count > 25000)
      {
        buffer = new RenderBufferSet();
        _buffers.Add(buffer);
        index++;
      }

    // Dictionary.Add throws on a duplicate, so an item can be attached only once until it is
    // detached or Reset runs.
    _bufferIndexByItem.Add(item, index);
    buffer.Add(item);
  }

  void IListenerRegistry.Detach(VisibilityState item)
  {
    // An item that is not attached makes this indexer throw KeyNotFoundException. Emptied buffers
    // are never removed, so stored indexes stay valid.
    var buffer = _buffers[_bufferIndexByItem[item]];
    _bufferIndexByItem.Remove(item);
    buffer.Remove(item);
  }

  void IListenerRegistry.Clear()
  {
    GlApi.BindTexture(TextureTarget.Texture2DArray, _gridCellInfo.GetColumnSpan());
    GlApi.UseProgram(_program);

    GlApi.EnableVertexAttribArray(0);
    GlApi.EnableVertexAttribArray(1);
    GlApi.EnableVertexAttribArray(2);
    GlApi.EnableVertexAttribArray(3);
    GlApi.EnableVertexAttribArray(4);

    foreach (var buffer in _buffers)
      {
        // This value is used as the vertex count, and buffers with no vertices are skipped.
        var count = buffer.GetCapacity();
        if (count <= 0)
          continue;

        GlApi.BindBuffer(BufferTarget.ArrayBuffer, buffer.IndexOf());
        // Each attribute reads from its own GL buffer with stride 0 and offset 0. Attribute 0
        // takes three floats, 1 takes three normalized unsigned bytes, 2 one unsigned byte, 3 one
        // float, and 4 one unsigned byte.
        GlApi.VertexAttribPointer(0, 3, GlDataType.Float, false, 0, 0);

        GlApi.BindBuffer(BufferTarget.ArrayBuffer, buffer.GetFirstIndex());
        GlApi.VertexAttribPointer(1, 3, GlDataType.UnsignedByte, true, 0, 0);

        GlApi.BindBuffer(BufferTarget.ArrayBuffer, buffer.GetLastIndex());
        GlApi.VertexAttribPointer(2, 1, GlDataType.UnsignedByte, false, 0, 0);

        GlApi.BindBuffer(BufferTarget.ArrayBuffer, buffer.GetNextIndex());
        GlApi.VertexAttribPointer(3, 1, GlDataType.Float, false, 0, 0);

        GlApi.BindBuffer(BufferTarget.ArrayBuffer, buffer.GetPrevIndex());
        GlApi.VertexAttribPointer(4, 1, GlDataType.UnsignedByte, false, 0, 0);

        GlApi.DrawArrays(GlPrimitiveMode.Points, 0, count);
      }

    // Disabling the five attributes after the loop leaves them off for later GL drawing.
    GlApi.DisableVertexAttribArray(0);
    GlApi.DisableVertexAttribArray(1);
    GlApi.DisableVertexAttribArray(2);
    GlApi.DisableVertexAttribArray(3);
    GlApi.DisableVertexAttribArray(4);
  }

  void IListenerRegistry.Activate()
  {
    Reset();
  }

  void IListenerRegistry.Deactivate()
  {
    // If nothing has been retired since the last call, there is nothing to dispose.
    if (_retiredBuffers == null)
      return;

    foreach (var buffer in _retiredBuffers)
      buffer.Dispose();

    _retiredBuffers = null;
  }

  private void Reset()
  {
    // ToList copies the list, so the Clear call that follows leaves the retired buffers intact for
    // Deactivate to dispose.
    _retiredBuffers = _buffers.ToList();
    _buffers.Clear();
    _buffers.Add(new RenderBufferSet());
    _bufferIndexByItem.Clear();
  }
}
