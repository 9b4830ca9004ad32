using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Joins loose segments into lines: segments that share an end point (exactly equal points) are
/// chained, whichever way round each was added. A chain whose two ends meet becomes a closed ring
/// (GetSegments, as polygons without a repeated first point); the others stay open lines
/// (GetChains). The contour tracer and the polygon union feed it.
/// </summary>
internal sealed class ChainBuilder
{
    private readonly Dictionary<Point2D, LinkedList<Point2D>> byEnd = new Dictionary<Point2D, LinkedList<Point2D>>();
    private readonly List<LinkedList<Point2D>> open = new List<LinkedList<Point2D>>();
    private readonly List<ReadOnlyPointList> rings = new List<ReadOnlyPointList>();

    public void AddSegment(PointPair2 segment)
    {
        Point2D a = segment.Start;
        Point2D b = segment.End;
        if (a == b)
        {
            return;
        }

        byEnd.TryGetValue(a, out LinkedList<Point2D> atA);
        byEnd.TryGetValue(b, out LinkedList<Point2D> atB);

        if (atA == null && atB == null)
        {
            var chain = new LinkedList<Point2D>();
            chain.AddLast(a);
            chain.AddLast(b);
            open.Add(chain);
            byEnd[a] = chain;
            byEnd[b] = chain;
            return;
        }

        if (atA != null && atA == atB)
        {
            // The segment joins the two ends of one chain: it closes into a ring.
            byEnd.Remove(a);
            byEnd.Remove(b);
            open.Remove(atA);
            rings.Add(new ReadOnlyPointList(atA));
            return;
        }

        if (atA != null && atB != null)
        {
            // The segment bridges two chains: the second is appended to the first.
            byEnd.Remove(a);
            byEnd.Remove(b);
            if (atA.First.Value == a)
            {
                Reverse(atA);
            }
            if (atB.Last.Value == b)
            {
                Reverse(atB);
            }
            foreach (Point2D point in atB)
            {
                atA.AddLast(point);
            }
            open.Remove(atB);
            byEnd[atA.Last.Value] = atA;
            return;
        }

        if (atA != null)
        {
            Extend(atA, a, b);
        }
        else
        {
            Extend(atB, b, a);
        }
    }

    /// <summary>The closed rings found so far.</summary>
    public List<ReadOnlyPointList> GetSegments()
    {
        return rings.ToList();
    }

    /// <summary>The chains that did not close.</summary>
    public List<ReadOnlyFrameList> GetChains()
    {
        return open.Select(chain => new ReadOnlyFrameList(chain)).ToList();
    }

    private void Extend(LinkedList<Point2D> chain, Point2D at, Point2D next)
    {
        byEnd.Remove(at);
        if (chain.Last.Value == at)
        {
            chain.AddLast(next);
        }
        else
        {
            chain.AddFirst(next);
        }
        byEnd[next] = chain;
    }

    private static void Reverse(LinkedList<Point2D> chain)
    {
        var reversed = chain.Reverse().ToList();
        chain.Clear();
        foreach (Point2D point in reversed)
        {
            chain.AddLast(point);
        }
    }
}
