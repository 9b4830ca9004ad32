/*
 * Immutable holder of a bitmap list with an offset, a length and a rectangle. It keeps the list
 * reference without copying it and does not check that offset and length fall within the list.
 */
using System.Collections.Generic;

internal sealed class TileMosaic
{
    private readonly IReadOnlyList<Bitmap2> _items;

    private readonly int _offset;

    private readonly int _length;

    private readonly Rectangle2 _context;

    public TileMosaic(IReadOnlyList<Bitmap2> items, int offset,
                      int length, Rectangle2 context)
    {
        _items = items;
        _offset = offset;
        _length = length;
        _context = context;
    }

    public IReadOnlyList<Bitmap2> Items()
    {
        return _items;
    }

    public int Offset()
    {
        return _offset;
    }

    public int Length()
    {
        return _length;
    }

    public Rectangle2 Context()
    {
        return _context;
    }
}
