/*
 * Walks a mesh of triangular faces as half-edges: a cursor is a face (DataInfo) plus a slot 0, 1
 * or 2. NEXT and PREV cycle the slot around the face, and Neighbors[slot] names the twin half-edge
 * in the adjacent face. Move methods change this cursor in place, while Read methods write the
 * result into another cursor and leave this one unchanged. Vertices and Edges are indexed by the
 * same slot number. Because Cursor2 is a struct, calling a Move method on a copy leaves the
 * original unchanged.
 */
using System;

internal struct Cursor2
{
    // 半边所在的面
    internal DataInfo Mesh;

    // 半边在面的第几条边上
    internal int Index;

    /// <summary>
    /// The slot cycle is 0, 1, 2, then back to 0, and PREV is its inverse: slot 2 has next 0 and
    /// previous 1.
    /// </summary>
    private static readonly int[] NEXT = new int[]
    {
        1, 2, 0
    };

    private static readonly int[] PREV = new int[]
    {
        2, 0, 1
    };

    public DataInfo GetMesh()
    {
        return Mesh;
    }

    public void SetMesh(DataInfo mesh)
    {
        Mesh = mesh;
    }

    public override string ToString()
    {
        if (Mesh == null)
        {
            return StringResolver.ResolveString(-1973034238);
        }
        return String.Format(StringResolver.ResolveString(-1973034207), Mesh.Id);
    }

    // 设为对面半边
    public void ReadOpposite(ref Cursor2 h)
    {
        h.Mesh = Mesh.Neighbors[Index].Mesh;
        h.Index = Mesh.Neighbors[Index].Index;
    }

    // 设为对面半边
    public void MoveToOpposite()
    {
        // Index is saved first because it is overwritten before Mesh, and Mesh must still be the
        // old face when its Neighbors entry is read.
        int tempIndex = Index;
        Index = Mesh.Neighbors[tempIndex].Index;
        Mesh = Mesh.Neighbors[tempIndex].Mesh;
    }

    /// <summary>
    /// Stays in the same face on the following slot; for Index 2 this gives slot 0.
    /// </summary>
    public void ReadNext(ref Cursor2 h)
    {
        h.Mesh = Mesh;
        h.Index = NEXT[Index];
    }

    public void MoveNext()
    {
        Index = NEXT[Index];
    }

    public void ReadPrev(ref Cursor2 h)
    {
        h.Mesh = Mesh;
        h.Index = PREV[Index];
    }

    public void MovePrev()
    {
        Index = PREV[Index];
    }

    /// <summary>
    /// Steps to the previous slot in this face, then crosses to that slot's twin through the
    /// neighbour link.
    /// </summary>
    public void ReadPrevOpposite(ref Cursor2 h)
    {
        h.Mesh = Mesh;
        h.Index = PREV[Index];
        int tempIndex = h.Index;
        h.Index = h.Mesh.Neighbors[tempIndex].Index;
        h.Mesh = h.Mesh.Neighbors[tempIndex].Mesh;
    }

    public void MovePrevOpposite()
    {
        Index = PREV[Index];
        int tempIndex = Index;
        Index = Mesh.Neighbors[tempIndex].Index;
        Mesh = Mesh.Neighbors[tempIndex].Mesh;
    }

    /// <summary>
    /// Crosses to the twin first, then steps to the next slot in the twin's face.
    /// </summary>
    public void ReadOppositeNext(ref Cursor2 h)
    {
        h.Mesh = Mesh.Neighbors[Index].Mesh;
        h.Index = Mesh.Neighbors[Index].Index;
        h.Index = NEXT[h.Index];
    }

    public void MoveOppositeNext()
    {
        int tempIndex = Index;
        Index = Mesh.Neighbors[tempIndex].Index;
        Mesh = Mesh.Neighbors[tempIndex].Mesh;
        Index = NEXT[Index];
    }

    public void ReadOppositePrev(ref Cursor2 h)
    {
        h.Mesh = Mesh.Neighbors[Index].Mesh;
        h.Index = Mesh.Neighbors[Index].Index;
        h.Index = PREV[h.Index];
    }

    public void MoveOppositePrev()
    {
        int tempIndex = Index;
        Index = Mesh.Neighbors[tempIndex].Index;
        Mesh = Mesh.Neighbors[tempIndex].Mesh;
        Index = PREV[Index];
    }

    public void ReadNextOpposite(ref Cursor2 h)
    {
        h.Mesh = Mesh;
        h.Index = NEXT[Index];
        int tempIndex = h.Index;
        h.Index = h.Mesh.Neighbors[tempIndex].Index;
        h.Mesh = h.Mesh.Neighbors[tempIndex].Mesh;
    }

    public void MoveNextOpposite()
    {
        Index = NEXT[Index];
        int tempIndex = Index;
        Index = Mesh.Neighbors[tempIndex].Index;
        Mesh = Mesh.Neighbors[tempIndex].Mesh;
    }

    /// <summary>
    /// Twin, then the next slot there, then that slot's twin; the result lies in a face reached by
    /// two neighbour links.
    /// </summary>
    public void ReadOppositeNextOpposite(ref Cursor2 h)
    {
        h.Mesh = Mesh.Neighbors[Index].Mesh;
        h.Index = Mesh.Neighbors[Index].Index;
        h.Index = NEXT[h.Index];
        int tempIndex = h.Index;
        h.Index = h.Mesh.Neighbors[tempIndex].Index;
        h.Mesh = h.Mesh.Neighbors[tempIndex].Mesh;
    }

    public void MoveOppositeNextOpposite()
    {
        int tempIndex = Index;
        Index = Mesh.Neighbors[tempIndex].Index;
        Mesh = Mesh.Neighbors[tempIndex].Mesh;
        Index = NEXT[Index];
        tempIndex = Index;
        Index = Mesh.Neighbors[tempIndex].Index;
        Mesh = Mesh.Neighbors[tempIndex].Mesh;
    }

    public void ReadOppositePrevOpposite(ref Cursor2 h)
    {
        h.Mesh = Mesh.Neighbors[Index].Mesh;
        h.Index = Mesh.Neighbors[Index].Index;
        h.Index = PREV[h.Index];
        int tempIndex = h.Index;
        h.Index = h.Mesh.Neighbors[tempIndex].Index;
        h.Mesh = h.Mesh.Neighbors[tempIndex].Mesh;
    }

    public void MoveOppositePrevOpposite()
    {
        int tempIndex = Index;
        Index = Mesh.Neighbors[tempIndex].Index;
        Mesh = Mesh.Neighbors[tempIndex].Mesh;
        Index = PREV[Index];
        tempIndex = Index;
        Index = Mesh.Neighbors[tempIndex].Index;
        Mesh = Mesh.Neighbors[tempIndex].Mesh;
    }

    /// <summary>
    /// NEXT only yields 0 to 2, so Vertices must hold at least three entries.
    /// </summary>
    public ScaledPoint GetNextVertex()
    {
        return Mesh.Vertices[NEXT[Index]];
    }

    public ScaledPoint GetPrevVertex()
    {
        return Mesh.Vertices[PREV[Index]];
    }

    public ScaledPoint GetVertex()
    {
        return Mesh.Vertices[Index];
    }

    /// <summary>
    /// Same as assigning the struct: both cursors then refer to the same face object.
    /// </summary>
    public void CopyTo(ref Cursor2 h)
    {
        h.Mesh = Mesh;
        h.Index = Index;
    }

    /// <summary>
    /// True only when both refer to the same face instance and slot; the twin half-edge of the same
    /// edge compares unequal.
    /// </summary>
    public bool IsSameEdge(Cursor2 other)
    {
        if (!object.ReferenceEquals(Mesh, other.Mesh))
        {
            return false;
        }
        return Index == other.Index;
    }

    internal void SetNextVertex(ScaledPoint v)
    {
        Mesh.Vertices[NEXT[Index]] = v;
    }

    internal void SetPrevVertex(ScaledPoint v)
    {
        Mesh.Vertices[PREV[Index]] = v;
    }

    internal void SetVertex(ScaledPoint v)
    {
        Mesh.Vertices[Index] = v;
    }

    /// <summary>
    /// Sets both directions of the twin link, so ReadOpposite from either cursor returns the other.
    /// </summary>
    internal void LinkTwin(ref Cursor2 other)
    {
        Mesh.Neighbors[Index].Mesh = other.Mesh;
        Mesh.Neighbors[Index].Index = other.Index;

        other.Mesh.Neighbors[other.Index].Mesh = Mesh;
        other.Mesh.Neighbors[other.Index].Index = Index;
    }

    internal void LinkToNewEdge(DataInfo mesh)
    {
        // Only this side is set and the twin index is always 0. The new face's own Neighbors entry is
        // not touched.
        Mesh.Neighbors[Index].Mesh = mesh;
        Mesh.Neighbors[Index].Index = 0;
    }

    internal void MarkVisited()
    {
        Mesh.Visited = true;
    }

    internal void ClearVisited()
    {
        Mesh.Visited = false;
    }

    internal bool IsVisited()
    {
        return Mesh.Visited;
    }

    internal void ReadFaceRecord(ref NodeSlot slot)
    {
        slot = Mesh.Edges[Index];
    }

    /// <summary>
    /// Stores the record and also writes a copy of this cursor into slot.Node.Cursors[slot.Side],
    /// so the node and the face refer to each other; slot.Node must not be null.
    /// </summary>
    internal void WriteFaceRecord(ref NodeSlot slot)
    {
        Mesh.Edges[Index] = slot;
        slot.Node.Cursors[slot.Side] = this;
    }

    /// <summary>
    /// Changes only the Node of the stored record; Side is kept.
    /// </summary>
    internal void SetFaceOwner(NodeStorage owner)
    {
        Mesh.Edges[Index].Node = owner;
    }

    internal static bool HasNoRoots(DataInfo mesh)
    {
        // Only Neighbors[0] is tested.
        return mesh.Neighbors[0].Mesh == null;
    }

    /// <summary>
    /// Clears the face references of neighbour slots 0 and 2; slot 1 and every Index value stay as
    /// they were.
    /// </summary>
    internal static void ClearRoots(DataInfo mesh)
    {
        mesh.Neighbors[0].Mesh = null;
        mesh.Neighbors[2].Mesh = null;
    }
}
