/*
 * Builds a triangulation of a point set by sweeping over increasing Y. One binary heap holds both
 * site events and circle events, and a randomly sampled splay tree of edges helps find where each
 * new site attaches. ComputeConvexHull builds two bonded starting triangles from the two lowest
 * distinct sites and then pops events. A site event splices two new triangles onto the located
 * edge, and a circle event flips an edge. After either one, two corners are tested, and each with
 * positive area schedules a circle event, whose handle sits in an edge's next-vertex slot so it
 * can be removed later.
 */
using System;
using System.Collections.Generic;

internal sealed class VoronoiSweep : DiagramBuilderBase
{
    /// <summary>
    /// Stored in an edge's next-vertex slot as a pointer back to a pending circle event, so
    /// RemoveCircleEvent can find it and delete it from the heap.
    /// </summary>
    private sealed class CircleEventHandle : ScaledPoint
    {
        public CircleEvent Event;

        public CircleEventHandle(CircleEvent circleEvent)
        {
            Event = circleEvent;
        }
    }

    /// <summary>
    /// A splay-tree node for one edge. site is the edge's prev vertex when the node is inserted,
    /// and SplayLocate treats a node whose edge no longer starts at site as stale and removes it.
    /// </summary>
    private sealed class BeachNode
    {
        public Cursor2 edge;

        public ScaledPoint site;

        public BeachNode left;

        public BeachNode right;
    }

    /// <summary>
    /// One heap entry type serves both event kinds. Site events carry Site with Position X and
    /// Priority Y, while circle events carry Edge with Position set to _circleEventPosition. Every
    /// heap move updates HeapIndex, so an entry can be removed by its slot.
    /// </summary>
    private sealed class CircleEvent
    {
        public double Position;

        public double Priority;

        public ScaledPoint Site;

        public Cursor2 Edge;

        public int HeapIndex;
    }

    /// <summary>
    /// Static, so the random sequence carries on across instances and calls.
    /// </summary>
    private static int _seed = 1;

    private static int _randomRange = 10;

    private IGeometryCalculator _calculator;

    private ITriangleSource _triangulation;

    private double _circleEventPosition;

    private List<BeachNode> _beachNodes;

    /// <summary>
    /// The LCG value, from 0 to 714024, is divided by 714025 / range + 1. For range 10 the divisor
    /// is 71403, giving results 0 to 9, so a test for 0 passes about one time in ten.
    /// </summary>
    private static int NextRandom(int range)
    {
        int result = _seed = (_seed * 1366 + 150889) % 714025;
        result /= 714025 / range + 1;
        return result;
    }

    public override IEntityCatalog ComputeConvexHull(IList<ScaledPoint> sites, ProviderPair providers)
    {
        _calculator = providers.GetFirstProvider().Invoke();
        _triangulation = new ITriangleSource(providers);
        // BuildEventQueue reads _triangulation.vertices, so the sites must be transferred first.
        _triangulation.TransferNodes(sites);
        // Circle events get this Position, which is below bounds.Left whenever Left < Right (Left 0,
        // Right 100 gives -900). The Position < bounds.Left test in the loop relies on this to tell
        // circle events from site events.
        _circleEventPosition = 10.0 * _triangulation.bounds.Left - 9.0 * _triangulation.bounds.Right;
        Cursor2 hull = default(Cursor2);
        Cursor2 found = default(Cursor2);
        Cursor2 edgeA = default(Cursor2);
        Cursor2 edgeB = default(Cursor2);
        Cursor2 outerA = default(Cursor2);
        Cursor2 outerB = default(Cursor2);
        Cursor2 nextEdge = default(Cursor2);
        bool wrapped = false;
        _beachNodes = new List<BeachNode>();
        BeachNode root = null;
        // count is the number of live heap slots. Each HeapRemoveAt or HeapInsert is paired with
        // the matching change to count, because both read it to find the last slot.
        int count = sites.Count;
        CircleEvent[] queue;
        BuildEventQueue(out queue, count);
        // Two triangles are bonded along all three edge pairs, with edgeA stepping forward and
        // edgeB backward between links, to form the starting pair that the first two sites go
        // into.
        _triangulation.MakeTriangle(ref edgeA);
        _triangulation.MakeTriangle(ref edgeB);
        edgeA.LinkTwin(ref edgeB);
        edgeA.MoveNext();
        edgeB.MovePrev();
        edgeA.LinkTwin(ref edgeB);
        edgeA.MoveNext();
        edgeB.MovePrev();
        edgeA.LinkTwin(ref edgeB);
        // With only site events in the heap, the first pop is the site with the lowest Y, and the
        // lowest X among ties.
        ScaledPoint first = queue[0].Site;
        HeapRemoveAt(queue, count, 0);
        count--;
        ScaledPoint second;
        // There must be a second site with different coordinates. If the sites run out first, this
        // is logged and an exception is thrown. Sites equal to the first are marked Duplicate and
        // counted in undeads.
        do
        {
            if (count == 0)
            {
                MessageLog.GetInstance().WriteWithSource(StringResolver.ResolveString(-1973032333), StringResolver.ResolveString(-1973032421));
                throw new Exception(StringResolver.ResolveString(-1973032333));
            }
            second = queue[0].Site;
            HeapRemoveAt(queue, count, 0);
            count--;
            if (first.X == second.X && first.Y == second.Y)
            {
                if (MessageLog.IsEnabled())
                {
                    MessageLog.GetInstance().WriteWithContext(StringResolver.ResolveString(-1973032387) + second.bqdl.ToString() + StringResolver.ResolveString(-1973031948), StringResolver.ResolveString(-1973031939));
                }
                second.Kind = SiteKind.Duplicate;
                _triangulation.undeads++;
            }
        }
        while (first.X == second.X && first.Y == second.Y);
        // The two bonded edges get the two sites in opposite orders, and hull starts at the edge
        // before edgeA.
        edgeA.SetNextVertex(first);
        edgeA.SetPrevVertex(second);
        edgeB.SetNextVertex(second);
        edgeB.SetPrevVertex(first);
        edgeA.ReadPrev(ref hull);
        ScaledPoint lastSite = second;
        while (count > 0)
        {
            // The entry with the lowest Priority is popped, and among ties the one with the lower
            // Position.
            CircleEvent current = queue[0];
            HeapRemoveAt(queue, count, 0);
            count--;
            bool addCircleEvents = true;
            ScaledPoint p1;
            ScaledPoint p2;
            ScaledPoint p3;
            if (current.Position < _triangulation.bounds.Left)
            {
                // The pending events on the two neighbouring triangles are cancelled before the
                // flip. If outerA was the hull edge, hull moves to the edge before the flipped
                // one.
                Cursor2 edge = current.Edge;
                edge.ReadOppositeNext(ref outerA);
                RemoveCircleEvent(ref outerA, queue, ref count);
                edge.ReadPrevOpposite(ref outerB);
                RemoveCircleEvent(ref outerB, queue, ref count);
                if (outerA.IsSameEdge(hull))
                {
                    edge.ReadPrev(ref hull);
                }
                _triangulation.Flip(ref edge);
                edge.SetVertex(null);
                // edgeA, edgeB and outerA are read again from the flipped edge, so the corner
                // tests after the branch look at the new triangles.
                edge.ReadPrev(ref edgeA);
                edge.ReadNext(ref edgeB);
                edgeA.ReadOpposite(ref outerA);
                // In about one case in ten, the flipped edge's opposite is added to the splay
                // tree, placed at the X of the circle through its three vertices.
                if (NextRandom(_randomRange) == 0)
                {
                    edge.MoveToOpposite();
                    p1 = edge.GetPrevVertex();
                    p2 = edge.GetVertex();
                    p3 = edge.GetNextVertex();
                    root = InsertAtCircleEvent(root, edgeA, p1, p2, p3, current.Priority);
                }
            }
            else
            {
                ScaledPoint site = current.Site;
                // Sites leave the heap sorted by Y, then X, so an exact duplicate always
                // comes right after its twin among sites, and comparing with lastSite catches it.
                if (site.X == lastSite.X && site.Y == lastSite.Y)
                {
                    if (MessageLog.IsEnabled())
                    {
                        MessageLog.GetInstance().WriteWithContext(StringResolver.ResolveString(-1973032387) + site.bqdl.ToString() + StringResolver.ResolveString(-1973031948), StringResolver.ResolveString(-1973032035));
                    }
                    site.Kind = SiteKind.Duplicate;
                    _triangulation.undeads++;
                    addCircleEvents = false;
                }
                else
                {
                    lastSite = site;
                    // LocateEdge finds the edge the site attaches to and reports whether its walk
                    // wrapped to hull. Any circle event on that edge is cancelled because new
                    // triangles are attached to it.
                    root = LocateEdge(root, hull, site, ref found, ref wrapped);
                    RemoveCircleEvent(ref found, queue, ref count);
                    found.CopyTo(ref outerB);
                    found.ReadOpposite(ref outerA);
                    // The two new triangles share the site and outerB's prev vertex. They are
                    // bonded to each other twice and then to outerA and outerB, which splices them
                    // onto the located edge.
                    _triangulation.MakeTriangle(ref edgeA);
                    _triangulation.MakeTriangle(ref edgeB);
                    ScaledPoint previous = outerB.GetPrevVertex();
                    edgeA.SetNextVertex(previous);
                    edgeA.SetPrevVertex(site);
                    edgeB.SetNextVertex(site);
                    edgeB.SetPrevVertex(previous);
                    edgeA.LinkTwin(ref edgeB);
                    edgeA.MoveNext();
                    edgeB.MovePrev();
                    edgeA.LinkTwin(ref edgeB);
                    edgeA.MoveNext();
                    edgeB.MovePrev();
                    edgeA.LinkTwin(ref outerA);
                    edgeB.LinkTwin(ref outerB);
                    if (!wrapped && outerB.IsSameEdge(hull))
                    {
                        edgeA.CopyTo(ref hull);
                    }
                    // The tree gets edgeA in about one site event in ten. Failing that, it gets
                    // edgeB's next edge in about one of ten of the remaining events, so most edges
                    // are never sampled.
                    if (NextRandom(_randomRange) == 0)
                    {
                        root = InsertBeachNode(root, edgeA, site);
                    }
                    else if (NextRandom(_randomRange) == 0)
                    {
                        edgeB.ReadNext(ref nextEdge);
                        root = InsertBeachNode(root, nextEdge, site);
                    }
                }
            }
            // Duplicate sites skip the corner tests because no triangles were made for them.
            if (!addCircleEvents)
            {
                continue;
            }
            p1 = outerA.GetVertex();
            p2 = edgeA.GetPrevVertex();
            p3 = edgeA.GetVertex();
            // Only corners whose ComputeArea result is positive schedule a circle event. Its
            // handle goes into edgeA's next-vertex slot, which is where RemoveCircleEvent looks.
            double area = _calculator.ComputeArea(p1, p2, p3);
            CircleEvent circleEvent;
            if (area > 0.0)
            {
                circleEvent = new CircleEvent();
                circleEvent.Position = _circleEventPosition;
                circleEvent.Priority = CirclePriority(p1, p2, p3, area);
                circleEvent.Edge = edgeA;
                HeapInsert(queue, count, circleEvent);
                count++;
                edgeA.SetNextVertex(new CircleEventHandle(circleEvent));
            }
            // The same test for the corner on the other side, whose event is tied to outerB.
            p1 = edgeB.GetVertex();
            p2 = edgeB.GetNextVertex();
            p3 = outerB.GetVertex();
            double area2 = _calculator.ComputeArea(p1, p2, p3);
            if (area2 > 0.0)
            {
                circleEvent = new CircleEvent();
                circleEvent.Position = _circleEventPosition;
                circleEvent.Priority = CirclePriority(p1, p2, p3, area2);
                circleEvent.Edge = outerB;
                HeapInsert(queue, count, circleEvent);
                count++;
                outerB.SetNextVertex(new CircleEventHandle(circleEvent));
            }
        }
        // The tree nodes only help the search, so they are dropped, and hull steps back one edge
        // before CloseHull walks it.
        _beachNodes.Clear();
        hull.MovePrev();
        _triangulation.hullsize = CloseHull(ref hull);
        return _triangulation;
    }

    /// <summary>
    /// Sift-up from slot count: the item passes a parent with a larger Priority, or with equal
    /// Priority and larger Position, and stops on a full tie, so it stays below entries inserted
    /// earlier. The array needs room at index count, and the caller increments count afterwards.
    /// </summary>
    private void HeapInsert(CircleEvent[] heap, int count, CircleEvent item)
    {
        double position = item.Position;
        double priority = item.Priority;
        int index = count;
        while (index > 0)
        {
            int parent = index - 1 >> 1;
            if (heap[parent].Priority < priority)
            {
                break;
            }
            if (heap[parent].Priority == priority && heap[parent].Position <= position)
            {
                break;
            }
            heap[index] = heap[parent];
            heap[index].HeapIndex = index;
            index = parent;
        }
        heap[index] = item;
        item.HeapIndex = index;
    }

    /// <summary>
    /// Moves the entry at index down, swapping it with whichever child is smaller by (Priority,
    /// Position), until neither child is smaller. Only the first count slots are read.
    /// </summary>
    private void HeapSiftDown(CircleEvent[] heap, int count, int index)
    {
        CircleEvent item = heap[index];
        double position = item.Position;
        double priority = item.Priority;
        int child = 2 * index + 1;
        while (child < count)
        {
            int smallest;
            if (heap[child].Priority < priority || (heap[child].Priority == priority && heap[child].Position < position))
            {
                smallest = child;
            }
            else
            {
                smallest = index;
            }
            int sibling = child + 1;
            if (sibling < count && (heap[sibling].Priority < heap[smallest].Priority || (heap[sibling].Priority == heap[smallest].Priority && heap[sibling].Position < heap[smallest].Position)))
            {
                smallest = sibling;
            }
            if (smallest == index)
            {
                break;
            }
            heap[index] = heap[smallest];
            heap[index].HeapIndex = index;
            heap[smallest] = item;
            item.HeapIndex = smallest;
            index = smallest;
            child = 2 * index + 1;
        }
    }

    /// <summary>
    /// Fills slot index with the last live entry, moves it up past any larger parents, then sifts
    /// it down within count - 1 slots. The caller must decrement count afterwards. With count 1 and
    /// index 0 the heap is simply left empty.
    /// </summary>
    private void HeapRemoveAt(CircleEvent[] heap, int count, int index)
    {
        CircleEvent last = heap[count - 1];
        if (index > 0)
        {
            double position = last.Position;
            double priority = last.Priority;
            int parent;
            while (true)
            {
                parent = index - 1 >> 1;
                if (heap[parent].Priority < priority)
                {
                    break;
                }
                if (heap[parent].Priority == priority && heap[parent].Position <= position)
                {
                    break;
                }
                heap[index] = heap[parent];
                heap[index].HeapIndex = index;
                index = parent;
                if (index <= 0)
                {
                    break;
                }
            }
        }
        heap[index] = last;
        last.HeapIndex = index;
        HeapSiftDown(heap, count - 1, index);
    }

    /// <summary>
    /// These are site events only, with Position X and Priority Y, so the sweep advances by
    /// Y and X breaks ties.
    /// </summary>
    private void BuildEventQueue(out CircleEvent[] heap, int count)
    {
        // The capacity is 3/2 of count, so 10 sites give 15 slots. The sites fill the first count
        // slots and circle events share the same array.
        int capacity = 3 * count / 2;
        heap = new CircleEvent[capacity];
        int index = 0;
        foreach (ScaledPoint value in _triangulation.vertices.Values)
        {
            CircleEvent siteEvent = new CircleEvent();
            siteEvent.Site = value;
            siteEvent.Position = value.X;
            siteEvent.Priority = value.Y;
            HeapInsert(heap, index++, siteEvent);
        }
    }

    /// <summary>
    /// Searches for point and copies into cursor the edge of each node where the search turns
    /// right, then splays the last node reached to the root with zig-zig or zig-zag rotations. A
    /// stale node, whose edge no longer starts at its site, is removed along the way: both its
    /// subtrees are searched and merged, and it leaves _beachNodes. Returns the new root, or null
    /// when the tree is empty or held only stale nodes.
    /// </summary>
    private BeachNode SplayLocate(BeachNode node, Point2D4 point, ref Cursor2 cursor)
    {
        if (node == null)
        {
            return null;
        }
        bool goRight;
        if ((Point2D4)node.edge.GetPrevVertex() == (Point2D4)node.site)
        {
            goRight = IsRightOf(ref node.edge, point);
            BeachNode next;
            if (goRight)
            {
                node.edge.CopyTo(ref cursor);
                next = node.right;
            }
            else
            {
                next = node.left;
            }
            BeachNode child = next;
            if (child == null)
            {
                return node;
            }
            // A stale child is cleaned up first. If nothing valid is left below it, the pointer is
            // cut and node itself is returned.
            if ((Point2D4)child.edge.GetPrevVertex() != (Point2D4)child.site)
            {
                child = SplayLocate(child, point, ref cursor);
                if (child == null)
                {
                    if (goRight)
                    {
                        node.right = null;
                    }
                    else
                    {
                        node.left = null;
                    }
                    return node;
                }
            }
            bool childGoRight = IsRightOf(ref child.edge, point);
            BeachNode grandChild;
            if (childGoRight)
            {
                child.edge.CopyTo(ref cursor);
                BeachNode located = SplayLocate(child.right, point, ref cursor);
                child.right = located;
                grandChild = located;
            }
            else
            {
                BeachNode located = SplayLocate(child.left, point, ref cursor);
                child.left = located;
                grandChild = located;
            }
            // With no grandchild, a single rotation lifts child to the top. Otherwise the two
            // rotations below lift grandChild to the top.
            if (grandChild == null)
            {
                if (goRight)
                {
                    node.right = child.left;
                    child.left = node;
                }
                else
                {
                    node.left = child.right;
                    child.right = node;
                }
                return child;
            }
            if (childGoRight)
            {
                if (goRight)
                {
                    node.right = child.left;
                    child.left = node;
                }
                else
                {
                    node.left = grandChild.right;
                    grandChild.right = node;
                }
                child.right = grandChild.left;
                grandChild.left = child;
            }
            else
            {
                if (goRight)
                {
                    node.right = grandChild.left;
                    grandChild.left = node;
                }
                else
                {
                    node.left = child.right;
                    child.right = node;
                }
                child.left = grandChild.right;
                grandChild.right = child;
            }
            return grandChild;
        }
        BeachNode leftTree = SplayLocate(node.left, point, ref cursor);
        BeachNode rightTree = SplayLocate(node.right, point, ref cursor);
        _beachNodes.Remove(node);
        if (leftTree == null)
        {
            return rightTree;
        }
        if (rightTree == null)
        {
            return leftTree;
        }
        // To merge the cleaned subtrees: every node in leftTree comes before every node in
        // rightTree. So one tree can hang from the other's empty inner side, or else rightTree
        // hangs from leftTree's rightmost node.
        if (leftTree.right == null)
        {
            leftTree.right = rightTree.left;
            rightTree.left = leftTree;
            return rightTree;
        }
        if (rightTree.left == null)
        {
            rightTree.left = leftTree.right;
            leftTree.right = rightTree;
            return leftTree;
        }
        BeachNode rightmost = leftTree.right;
        while (rightmost.right != null)
        {
            rightmost = rightmost.right;
        }
        rightmost.right = rightTree;
        return leftTree;
    }

    /// <summary>
    /// The new node becomes the root. If point is right of root's edge, root moves to its left and
    /// root's right subtree moves to its right; otherwise the mirror split happens. site records
    /// cursor's prev vertex for the stale check.
    /// </summary>
    private BeachNode InsertBeachNode(BeachNode root, Cursor2 cursor, Point2D4 point)
    {
        BeachNode node = new BeachNode();
        _beachNodes.Add(node);
        cursor.CopyTo(ref node.edge);
        node.site = cursor.GetPrevVertex();
        if (root == null)
        {
            node.left = null;
            node.right = null;
        }
        else if (IsRightOf(ref root.edge, point))
        {
            node.left = root;
            node.right = root.right;
            root.right = null;
        }
        else
        {
            node.left = root.left;
            node.right = root;
            root.left = null;
        }
        return node;
    }

    /// <summary>
    /// Starts at hull, lets the splay search move found forward, then steps found with
    /// MovePrevOpposite while the site is right of it. wrapped is true only when at least one step
    /// was taken and the walk landed on hull again; a break before any step leaves it false.
    /// </summary>
    private BeachNode LocateEdge(BeachNode root, Cursor2 hull, ScaledPoint site, ref Cursor2 found, ref bool wrapped)
    {
        hull.CopyTo(ref found);
        root = SplayLocate(root, site, ref found);
        bool reachedHull;
        for (reachedHull = false; !reachedHull; reachedHull = found.IsSameEdge(hull))
        {
            if (IsRightOf(ref found, site))
            {
                found.MovePrevOpposite();
                continue;
            }
            break;
        }
        wrapped = reachedHull;
        return root;
    }

    /// <summary>
    /// The X of point is the X of the circle through a, b and c. With c=(0,0), a=(2,0),
    /// b=(0,2) and area 4 this gives 0 - (0*4 - 2*4)/8 = 1. Its Y is the event's Priority.
    /// </summary>
    private BeachNode InsertAtCircleEvent(BeachNode root, Cursor2 cursor, ScaledPoint a, ScaledPoint b, ScaledPoint c, double priority)
    {
        Point2D4 point = new Point2D4();
        Cursor2 located = default(Cursor2);
        double area = _calculator.ComputeArea(a, b, c);
        double dx1 = a.X - c.X;
        double dy1 = a.Y - c.Y;
        double dx2 = b.X - c.X;
        double dy2 = b.Y - c.Y;
        double squared1 = dx1 * dx1 + dy1 * dy1;
        double squared2 = dx2 * dx2 + dy2 * dy2;
        point.X = c.X - (dy1 * squared2 - dy2 * squared1) / (2.0 * area);
        point.Y = priority;
        BeachNode splayed = SplayLocate(root, point, ref located);
        return InsertBeachNode(splayed, cursor, point);
    }

    /// <summary>
    /// Cheap X tests settle most cases. The rest is decided by cross-multiplying, with no
    /// division or square root.
    /// </summary>
    private bool IsRightOf(ref Cursor2 cursor, Point2D4 point)
    {
        Counters.HyperbolaCount++;
        ScaledPoint from = cursor.GetPrevVertex();
        ScaledPoint to = cursor.GetVertex();
        // If from comes before to in (Y, X) order, point.X at or beyond to.X returns true.
        // Otherwise, point.X at or before from.X returns false. Every other case falls through to
        // the exact test.
        if (from.Y < to.Y || (from.Y == to.Y && from.X < to.X))
        {
            if (point.X >= to.X)
            {
                return true;
            }
        }
        else if (point.X <= from.X)
        {
            return false;
        }
        // Example: from (0,0), to (2,1) and point (1,5) pass no shortcut. dy1*|d2|^2 = -5*17 = -85
        // is greater than dy2*|d1|^2 = -4*26 = -104, so the result is true.
        double dx1 = from.X - point.X;
        double dy1 = from.Y - point.Y;
        double dx2 = to.X - point.X;
        double dy2 = to.Y - point.Y;
        return dy1 * (dx2 * dx2 + dy2 * dy2) > dy2 * (dx1 * dx1 + dy1 * dy1);
    }

    /// <summary>
    /// Returns the circle centre's Y plus its radius, both taken over 2*area. With c=(0,0),
    /// a=(2,0), b=(0,2) and area 4, the centre Y is 1 and the radius is sqrt(128)/8 = 1.414,
    /// giving 2.414.
    /// </summary>
    private double CirclePriority(ScaledPoint a, ScaledPoint b, ScaledPoint c, double area)
    {
        // The heap pops the smallest Priority first, so a larger value here makes the event come
        // out later.
        Counters.CircleTopCount++;
        double num = a.X - c.X;
        double num2 = a.Y - c.Y;
        double num3 = b.X - c.X;
        double num4 = b.Y - c.Y;
        double num5 = a.X - b.X;
        double num6 = a.Y - b.Y;
        double num7 = num * num + num2 * num2;
        double num8 = num3 * num3 + num4 * num4;
        double num9 = num5 * num5 + num6 * num6;
        return c.Y + (num * num8 - num3 * num7 + Math.Sqrt(num7 * num8 * num9)) / (2.0 * area);
    }

    private void RemoveCircleEvent(ref Cursor2 cursor, CircleEvent[] heap, ref int count)
    {
        // as gives null unless the slot holds a handle, so edges with no pending event are left
        // alone. After removal the slot is cleared, so the same event cannot be removed twice.
        CircleEventHandle handle = cursor.GetNextVertex() as CircleEventHandle;
        if ((Point2D4)handle != null)
        {
            int index = handle.Event.HeapIndex;
            HeapRemoveAt(heap, count, index);
            count--;
            cursor.SetNextVertex(null);
        }
    }

    /// <summary>
    /// Walks once around the hull from hull back to itself, links each boundary edge to a new edge
    /// from dummytri, and returns the step count, which is at least 1. When behavior.IsPoly() is false, a Label
    /// of 0 becomes 1 where Id is not -1; other Label values are kept.
    /// </summary>
    private int CloseHull(ref Cursor2 hull)
    {
        Cursor2 outer = default(Cursor2);
        Cursor2 current = default(Cursor2);
        Cursor2 next = default(Cursor2);
        bool markBoundary = !_triangulation.behavior.IsPoly();
        DataInfo info = _triangulation.dummytri;
        // dummytri's first neighbour is set to the outside of the edge before hull, which links it
        // into the mesh.
        hull.ReadPrev(ref outer);
        outer.MoveToOpposite();
        info.Neighbors[0] = outer;
        hull.CopyTo(ref current);
        int count = 0;
        do
        {
            count++;
            // next is read before current moves. After the link, current becomes the opposite of
            // next and next's triangle is freed, which moves the walk one edge along the hull.
            current.ReadNext(ref next);
            current.MovePrev();
            current.MoveToOpposite();
            if (markBoundary && current.Mesh.Id != -1)
            {
                ScaledPoint vertex = current.GetNextVertex();
                if (vertex.Label == 0)
                {
                    vertex.Label = 1;
                }
            }
            current.LinkToNewEdge(info);
            next.ReadOpposite(ref current);
            _triangulation.TriangleDealloc(next.Mesh);
        }
        while (!current.IsSameEdge(hull));
        return count;
    }
}
