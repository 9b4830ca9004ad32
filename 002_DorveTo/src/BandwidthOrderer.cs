/*
 * Computes a vertex renumbering that narrows the bandwidth of a mesh's adjacency structure using
 * reverse Cuthill–McKee. ComputeOrdering stores the graph in a field that every helper reads and
 * temporarily shifts the offset array to 1-based values. It then handles each connected component
 * in turn. FindRootedLevelStructure picks a pseudo-peripheral start vertex by building repeated
 * breadth-first level structures. RenumberComponent writes the component's vertices into a shared
 * permutation array in breadth-first order, with neighbours ordered by degree, and then reverses
 * that slice. The permutation is inverted into old-to-new positions and its bandwidth is logged,
 * and the offsets are shifted back before returning.
 */
using System;

/// <summary>
/// Provides an implementation for the Reverse Cuthill-McKee ordering.
/// </summary>
internal sealed class BandwidthOrderer
{
    /// <summary>
    /// Graph being ordered; set by ComputeOrdering and read by every helper, so the helpers can run
    /// only after it is assigned.
    /// </summary>
    private AdjacencyGraph triangulation;

    /// <summary>
    /// Creates an ordering for the vertices of a triangle source.
    /// </summary>
    public int[] ComputeOrdering(ITriangleSource triangleSource)
    {
        // Adjacency topology is built first so that the AdjacencyGraph can read it.
        triangleSource.BuildTopology(TopologyKind.Adjacency);

        return ComputeOrdering(new AdjacencyGraph(triangleSource));
    }

    /// <summary>
    /// Creates an ordering for an adjacency graph.
    /// </summary>
    public int[] ComputeOrdering(AdjacencyGraph triangulation)
    {
        this.triangulation = triangulation;

        int vertexCount = triangulation.GetNodeCount();
        int[] xadj = triangulation.GetOffsets();

        // The helpers treat offsets as 1-based positions, reading adjncy[j - 1], and
        // ComputeDegrees marks visited vertices by negating their offset, which needs every offset
        // to be nonzero. This in-place shift makes both hold and is undone below.
        ShiftArray(xadj, true);

        // order maps each new position to an old vertex; RenumberVertices inverts it, so order
        // [2,0,1] gives [1,2,0].
        var order = ConstructLevelStructure();
        var invertedOrdering = RenumberVertices(order);

        // Measured on the shifted offsets, so it has to run before the shift back; the value is
        // the full bandwidth, not just one side.
        int bw1 = PermutationBandWidth(order, invertedOrdering);

        if (MessageLog.IsEnabled())
        {
            MessageLog.GetInstance().Write(string.Format(StringResolver.ResolveString(-1973034614), vertexCount, bw1));
        }

        ShiftArray(xadj, false);

        // The result maps each original vertex index to its new position.
        return invertedOrdering;
    }

    private int[] ConstructLevelStructure()
    {
        int vortexCount = triangulation.VertexCount;
        // Receives the final permutation, with each component written to a contiguous slice.
        int[] seed = new int[vortexCount];
        int ccsize = 0;
        int lvl = 0;
        // Has one extra slot because FormRootedLevelStructure writes an end marker after the last
        // level.
        int[] lvlset = new int[vortexCount + 1];
        // A value of 1 marks a vertex not yet placed. RenumberComponent clears it for every vertex
        // it places, so later iterations skip whole components.
        int[] bmark = new int[vortexCount];
        int i = 0;
        for (; i < vortexCount; i++)
        {
            bmark[i] = 1;
        }

        // The 1-based position of the next free slot in seed, passed on as offset k - 1.
        int k = 1;

        i = 0;
        for (; i < vortexCount; i++)
        {
            if (0 != bmark[i])
            {
                int root = i;
                FindRootedLevelStructure(ref root, bmark, ref lvl, lvlset, seed, k - 1);
                RenumberComponent(root, bmark, seed, k - 1, ref ccsize);

                k += ccsize;

                // Once k passes the vertex count, every vertex is placed and the rest of the scan
                // is skipped.
                if (vortexCount < k)
                {
                    return seed;
                }
            }
        }

        return seed;
    }

    private void RenumberComponent(int startIndex, int[] mask, int[] seed, int offset, ref int numVerts)
    {
        int[] xadj = triangulation.GetOffsets();
        int[] adjncy = triangulation.GetAdjacency();
        int[] degrees = new int[triangulation.VertexCount];

        // Fills degrees and numVerts for the component reachable from startIndex; the
        // breadth-first list it leaves in seed is overwritten below.
        ComputeDegrees(startIndex, mask, degrees, ref numVerts, seed, offset);

        mask[startIndex] = 0;

        // A single-vertex component is already in place, because ComputeDegrees stored it at
        // seed[offset].
        if (numVerts <= 1)
        {
            return;
        }

        // These are 1-based bounds into the slice: each pass scans the vertices of the previous
        // level and appends their unplaced neighbours after nbrend.
        int nbrbeg = 0, nbrend = 1;

        while (nbrbeg < nbrend)
        {
            int first = nbrbeg + 1;
            nbrbeg = nbrend;

            for (int j = first; j <= nbrbeg; j++)
            {
                int nbrhd = seed[offset + j - 1];
                int start = xadj[nbrhd];
                int end = xadj[nbrhd + 1] - 1;
                int sortStart = nbrend + 1;

                for (int k = start; k <= end; k++)
                {
                    int nbr = adjncy[k - 1];

                    if (mask[nbr] != 0)
                    {
                        nbrend++;
                        mask[nbr] = 0;
                        seed[offset + nbrend - 1] = nbr;
                    }
                }

                // This step moves each later vertex of the run appended for this vertex left past
                // entries of larger degree, stopping at the run's first entry; equal degrees keep
                // their order.
                if (nbrend > sortStart)
                {
                    int i = sortStart;

                    while (i < nbrend)
                    {
                        int position = i;
                        i++;

                        int nbr = seed[offset + i - 1];

                        for (; sortStart < position; position--)
                        {
                            int previous = seed[offset + position - 1];

                            if (degrees[previous] <= degrees[nbr])
                            {
                                break;
                            }

                            seed[offset + position] = previous;
                        }

                        seed[offset + position] = nbr;
                    }
                }
            }
        }

        // Reversing the slice's Cuthill–McKee order yields the reverse ordering.
        ReverseArray(seed, offset, numVerts);
    }

    private void FindRootedLevelStructure(ref int root, int[] mask, ref int levelCount, int[] lvlset, int[] seed, int offset)
    {
        int[] xadj = triangulation.GetOffsets();
        int[] adjncy = triangulation.GetAdjacency();

        int newLevelCount = 0;

        FormRootedLevelStructure(ref root, mask, ref levelCount, lvlset, seed, offset);

        // lvlset[levelCount] is the 1-based end marker, so subtracting one gives the component
        // size. For a path a-b-c rooted at a, lvlset is [1,2,3,4], levelCount is 3 and
        // componentSize is 3.
        int componentSize = lvlset[levelCount] - 1;

        // A structure with one level, or with one vertex per level, cannot get deeper, so the
        // current root is kept.
        if (levelCount == 1 || levelCount == componentSize)
        {
            return;
        }

        do
        {
            int minDegree = componentSize;
            int levelStart = lvlset[levelCount - 1];

            // The search starts from the first vertex of the last level and then moves to the
            // vertex with the fewest unplaced neighbours.
            root = seed[offset + levelStart - 1];

            if (levelStart < componentSize)
            {
                for (int i = levelStart; i <= componentSize; i++)
                {
                    int node = seed[offset + i - 1];
                    int degree = 0;

                    int start = xadj[node];
                    int end = xadj[node + 1] - 1;

                    for (int j = start; j <= end; j++)
                    {
                        int nbr = adjncy[j - 1];

                        // A positive mask means the vertex is still unplaced;
                        // FormRootedLevelStructure restored it to 1 for this component.
                        if (mask[nbr] > 0)
                        {
                            degree++;
                        }
                    }

                    if (degree < minDegree)
                    {
                        root = node;
                        minDegree = degree;
                    }
                }
            }

            // More levels means a more eccentric root. When the depth stops growing, the search
            // ends with the last candidate as root and levelCount unchanged.
            FormRootedLevelStructure(ref root, mask, ref newLevelCount, lvlset, seed, offset);

            if (newLevelCount <= levelCount)
            {
                break;
            }

            levelCount = newLevelCount;
        } while (componentSize > levelCount);
    }

    private void FormRootedLevelStructure(ref int rootIndex, int[] mask, ref int levelCount, int[] lvlset, int[] seed, int offset)
    {
        int[] xadj = triangulation.GetOffsets();
        int[] adjncy = triangulation.GetAdjacency();

        // The root is marked visited before the search so that it is not appended again.
        mask[rootIndex] = 0;

        seed[offset] = rootIndex;

        levelCount = 0;

        int levelEnd = 0;
        int count = 1;

        do
        {
            // Each pass turns the vertices added by the previous pass into one level and records
            // that level's 1-based start in lvlset.
            int levelBegin = levelEnd + 1;
            levelEnd = count;

            levelCount = levelCount + 1;
            lvlset[levelCount - 1] = levelBegin;

            for (int i = levelBegin; i <= levelEnd; i++)
            {
                int node = seed[offset + i - 1];

                int start = xadj[node];
                int end = xadj[node + 1] - 1;

                for (int j = start; j <= end; j++)
                {
                    int next = adjncy[j - 1];

                    if (mask[next] != 0)
                    {
                        count++;
                        seed[offset + count - 1] = next;
                        mask[next] = 0;
                    }
                }
            }
        } while (count - levelEnd > 0);

        // The end marker sits one past the last level, and callers use it to get the component
        // size.
        lvlset[levelCount] = levelEnd + 1;

        // Restores the visited marks so that the caller can build another level structure or
        // renumber over the same component.
        for (int i = 0; i < count; i++)
        {
            mask[seed[offset + i]] = 1;
        }
    }

    private void ComputeDegrees(int startIndex, int[] mask, int[] degrees, ref int count, int[] seed, int offset)
    {
        int[] xadj = triangulation.GetOffsets();
        int[] adjncy = triangulation.GetAdjacency();

        int pending = 1;

        seed[offset] = startIndex;
        // Negating an offset marks its vertex as reached; offsets are positive here only because
        // of the shift in ComputeOrdering.
        xadj[startIndex] = -xadj[startIndex];

        int nbrbeg = 0;
        count = 1;

        while (pending > 0)
        {
            int start = nbrbeg + 1;
            nbrbeg = count;

            for (int i = start; i <= nbrbeg; i++)
            {
                int nbrhd = seed[offset + i - 1];
                // This vertex's own offset was negated, so it is flipped back. The next vertex's
                // offset may or may not be negated, hence Abs.
                int first = -xadj[nbrhd];
                int last = Math.Abs(xadj[nbrhd + 1]) - 1;
                int degree = 0;

                for (int j = first; j <= last; j++)
                {
                    int nbr = adjncy[j - 1];

                    // Degree counts only the neighbours that are still unplaced.
                    if (mask[nbr] != 0)
                    {
                        degree++;

                        if (0 <= xadj[nbr])
                        {
                            xadj[nbr] = -xadj[nbr];
                            count = count + 1;
                            seed[offset + count - 1] = nbr;
                        }
                    }
                }

                degrees[nbrhd] = degree;
            }

            // Stops when a pass adds no vertex; count then equals the component size.
            pending = count - nbrbeg;
        }

        // Undoes every negation so that xadj is positive again for the callers.
        for (int i = 0; i < count; i++)
        {
            int node = seed[offset + i];
            xadj[node] = -xadj[node];
        }
    }

    private int PermutationBandWidth(int[] order, int[] invertedOrdering)
    {
        int[] xadj = triangulation.GetOffsets();
        int[] adjncy = triangulation.GetAdjacency();

        int bw1 = 0, bw2 = 0;

        int vertexCount = triangulation.VertexCount;

        for (var i = 0; i < vertexCount; i++)
        {
            for (int j = xadj[order[i]]; j < xadj[order[i] + 1]; j++)
            {
                int invo = invertedOrdering[adjncy[j - 1]];

                // bw1 tracks the farthest neighbour placed before position i and bw2 the farthest
                // after. For a path a-b-c kept in order, both are 1, giving 1 + 1 + 1 = 3.
                bw1 = Math.Max(bw1, i - invo);
                bw2 = Math.Max(bw2, invo - i);
            }
        }

        return bw1 + 1 + bw2;
    }

    private int[] RenumberVertices(int[] order)
    {
        int vertexCount = triangulation.VertexCount;
        var invertedOrdering = new int[vertexCount];

        for (int i = 0; i < vertexCount; i++)
        {
            // Each vertex must appear in order exactly once; otherwise some entries keep their
            // default zero.
            invertedOrdering[order[i]] = i;
        }

        return invertedOrdering;
    }

    private void ReverseArray(int[] array, int offset, int count)
    {
        // With an odd count, the middle element stays in place.
        for (int i = 0; (i < (count / 2)); i++)
        {
            int tmp = array[offset + i];
            array[offset + i] = array[(offset + count) - 1 - i];
            array[(offset + count) - 1 - i] = tmp;
        }
    }

    private void ShiftArray(int[] indices, bool isPlus)
    {
        // Changes every entry in place, so the two calls in ComputeOrdering must pair up to leave
        // the offsets as they were.
        int count = indices.Length;

        if (isPlus)
        {
            for (int i = 0; i < count; i++)
            {
                indices[i]++;
            }
        }
        else
        {
            for (int i = 0; i < count; i++)
            {
                indices[i]--;
            }
        }
    }
}
