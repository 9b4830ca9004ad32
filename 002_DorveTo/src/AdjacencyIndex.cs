using System;

/// <summary>
/// Compressed-row adjacency of mesh vertices. Row i lists columnIndices[rowStarts[i] ..
/// rowStarts[i+1]), which includes i itself.
/// </summary>
internal sealed class AdjacencyIndex
{
    private int entryCount;

    private int[] rowStarts;

    private int[] columnIndices;

    public readonly int NodeCount;

    public AdjacencyIndex(ITriangleSource a)
    {
        this.NodeCount = a.Vertices.Count;
        this.rowStarts = this.BuildRowStarts(a);
        // The last row start equals the total number of entries.
        this.entryCount = this.rowStarts[this.NodeCount];
        
        this.columnIndices = this.BuildColumnIndices(a, this.rowStarts);
        
        this.SortRows();
    }

    /// <summary>
    /// Uses both arrays as given, without copying or sorting. The first array must hold NodeCount +
    /// 1 row starts and begin at 0.
    /// </summary>
    public AdjacencyIndex(int[] x_coordinates, int[] y_coordinates)
    {
        this.NodeCount = x_coordinates.Length - 1;
        this.entryCount = x_coordinates[this.NodeCount];
        
        this.rowStarts = x_coordinates;
        this.columnIndices = y_coordinates;

        if(x_coordinates[0] != 0)
        {
            throw new ArgumentException(
                "Data has invalid format.",
                nameof(y_coordinates));
        }

        // The column array may be longer than entryCount; entries past entryCount are never read.
        if(y_coordinates.Length < this.entryCount)
        {
            throw new ArgumentException();
        }
    }

    public int[] GetRowStarts() =>
        this.rowStarts;
    
    public int[] GetColumnIndices() =>
        this.columnIndices;

    /// <summary>
    /// Returns the largest offset below the diagonal, plus 1, plus the largest offset above it. A
    /// vertex 5 linked to 2 and 7 gives 3 + 1 + 2 = 6.
    /// </summary>
    public int ComputeBandwidth()
    {
        int len = 0;
        int left_ring = 0;
        
        for(int i = 0; i < this.NodeCount; i++)
        {
            for(int j = this.rowStarts[i]; j < this.rowStarts[i + 1]; j++)
            {
                int w = this.columnIndices[j];
                len = Math.Max(len, i - w);
                left_ring = Math.Max(left_ring, w - i);
            }
        }

        return len + 1 + left_ring;
    }

    private int[] BuildRowStarts(ITriangleSource a)
    {
        int surfaceCount = this.NodeCount;
        int[] result = new int[surfaceCount + 1];

        for(int i = 0; i < surfaceCount; i++)
        {
            // Every row starts at 1 to hold the vertex's own diagonal entry.
            result[i] = 1;
        }

        foreach(DataInfo triangle in a.Triangles)
        {
            int id = triangle.Priority;
            int p0 = triangle.Vertices[0].Index;
            int p1 = triangle.Vertices[1].Index;
            int p2 = triangle.Vertices[2].Index;

            int neighbor = triangle.Neighbors[2].Mesh.Priority;
            // A shared edge is counted once, by the triangle with the lower Priority. A negative
            // neighbour Priority means no neighbour, so the edge is counted here.
            if(neighbor < 0 || id < neighbor)
            {
                result[p0]++;
                result[p1]++;
            }

            neighbor = triangle.Neighbors[0].Mesh.Priority;
            if(neighbor < 0 || id < neighbor)
            {
                result[p1]++;
                result[p2]++;
            }

            neighbor = triangle.Neighbors[1].Mesh.Priority;
            if(neighbor < 0 || id < neighbor)
            {
                result[p2]++;
                result[p0]++;
            }
        }

        // Shifting right and then prefix-summing turns counts into row starts: counts [3,2,4]
        // become [0,3,5,9].
        for(int i = surfaceCount; i > 0; i--)
        {
            result[i] = result[i - 1];
        }

        result[0] = 0;

        for(int i = 1; i <= surfaceCount; i++)
        {
            result[i] = result[i - 1] + result[i];
        }

        return result;
    }

    private int[] BuildColumnIndices(ITriangleSource a, int[] starts)
    {
        int surfaceCount = this.NodeCount;
        // Per-row write cursors, starting at each row's first slot.
        int[] next = new int[surfaceCount];
        Array.Copy(starts, next, surfaceCount);

        int[] result = new int[starts[surfaceCount]];

        // The diagonal entry is written first, in the slot reserved for it by BuildRowStarts.
        for(int i = 0; i < surfaceCount; i++)
        {
            result[next[i]] = i;
            next[i]++;
        }

        foreach(DataInfo triangle in a.Triangles)
        {
            int id = triangle.Priority;
            int p0 = triangle.Vertices[0].Index;
            int p1 = triangle.Vertices[1].Index;
            int p2 = triangle.Vertices[2].Index;

            int neighbor = triangle.Neighbors[2].Mesh.Priority;
            // These edge tests must match BuildRowStarts exactly; otherwise a row overflows into
            // the next row or leaves slots unfilled.
            if(neighbor < 0 || id < neighbor)
            {
                result[next[p0]++] = p1;
                result[next[p1]++] = p0;
            }

            neighbor = triangle.Neighbors[0].Mesh.Priority;
            if(neighbor < 0 || id < neighbor)
            {
                result[next[p1]++] = p2;
                result[next[p2]++] = p1;
            }

            neighbor = triangle.Neighbors[1].Mesh.Priority;
            if(neighbor < 0 || id < neighbor)
            {
                result[next[p0]++] = p2;
                result[next[p2]++] = p0;
            }
        }

        return result;
    }

    public void SortRows()
    {
        int x_length = this.NodeCount;
        int[] ss_coordinates = this.columnIndices;
        
        for(int i = 0; i < x_length; i++)
        {
            int e1 = this.rowStarts[i], e2 = this.rowStarts[i + 1];
            // Sorts each row in place so that its neighbours are ascending.
            Array.Sort(ss_coordinates, e1, e2 - e1);
        }
    }
}
