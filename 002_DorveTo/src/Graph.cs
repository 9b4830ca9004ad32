using System.Collections.Generic;

/// <summary>
/// Vertices, nodes and edges stay null unless the constructor is asked to create them.
/// </summary>
internal class Graph {
    #region Fields

    protected List<SegmentNode> Vertices;
    protected List<LayoutNode>  Nodes;
    protected List<Ring>        Edges;

    #endregion // Fields

    #region Constructor

    protected Graph(bool createCollections) {
        if (createCollections) {
            Vertices = new List<SegmentNode>();
            Nodes    = new List<LayoutNode>();
            Edges    = new List<Ring>();
        }
    }

    #endregion // Constructor

    #region Public methods

    public List<SegmentNode> GetVertices() {
        return Vertices;
    }

    public List<LayoutNode> GetNodes() {
        return Nodes;
    }

    public List<Ring> GetEdges() {
        return Edges;
    }

    public IEnumerable<IValueSource> GetPairs() {
        return CreatePairs();
    }

    /// <summary>
    /// Entries with a negative id or depth count as removed and are skipped.
    /// </summary>
    public virtual bool IsValid(bool checkSiblings, int maxSteps) {
        foreach (SegmentNode vertex in Vertices) {
            if (vertex.id < 0)
                continue;
            if (vertex.link == null)
                return false;
            if (vertex.GetLink().GetItem().id != vertex.id)
                return false;
        }

        foreach (Ring face in Edges) {
            if (face.GetId() < 0)
                continue;
            if (face.edge == null)
                return false;
            if (face.id != face.edge.owner.id)
                return false;
        }

        // Null links are checked in a full pass first so the next pass can dereference them
        // without a null check.
        foreach (LayoutNode node in Nodes) {
            if (node.depth >= 0) {
                if (node.parent == null)
                    return false;
                if (node.item == null)
                    return false;
                if (node.owner == null)
                    return false;
                if (checkSiblings && node.sibling == null)
                    return false;
            }
        }

        foreach (LayoutNode node in Nodes) {
            if (node.depth >= 0) {
                LayoutNode parent  = node.parent;
                LayoutNode sibling = node.sibling;
                // A node's parent's parent must be the node itself, which holds when it has the
                // same depth.
                if (node.depth != parent.parent.depth)
                    return false;
                if (checkSiblings) {
                    if (sibling.item.id != parent.item.id)
                        return false;
                    if (sibling.parent.sibling.item.id != node.parent.item.id)
                        return false;
                }
            }
        }

        // Walks each live edge's sibling chain and fails if it does not return to the start within
        // maxSteps; a maxSteps of zero or less skips this check.
        if (checkSiblings && maxSteps > 0) {
            foreach (Ring face in Edges) {
                if (face.id >= 0) {
                    LayoutNode start   = face.edge;
                    LayoutNode current = start.sibling;
                    int depth = start.depth;
                    for (int step = 0; current.depth != depth && step < maxSteps; current = current.sibling, step++) {
                    }
                    if (current.depth != depth)
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Gives every node that has no parent a new mirror node and links the pair both ways.
    /// </summary>
    public void MirrorNodes() {
        var mirrors = new Dictionary<int, LayoutNode>();
        foreach (LayoutNode node in Nodes) {
            if (node.parent != null)
                continue;
            LayoutNode mirror;
            node.parent = mirror = new LayoutNode(node.sibling.item, Ring.Empty);
            mirror.parent = node;
            // Add throws if two mirrors share the same item id.
            mirrors.Add(mirror.item.id, mirror);
        }

        // The mirrors get depths continuing from the current count, e.g. 10 nodes give the mirrors
        // 10, 11 and so on.
        int index = Nodes.Count;
        foreach (LayoutNode mirror in mirrors.Values) {
            mirror.depth   = index++;
            // Assumes each parent's item id has a mirror in the map; a missing one throws
            // KeyNotFoundException.
            mirror.sibling = mirrors[mirror.parent.item.id];
            Nodes.Add(mirror);
        }
    }

    #endregion // Public methods

    #region Protected methods

    /// <summary>
    /// Emits each linked pair once, from the member with the lower depth; every node must have a
    /// parent here.
    /// </summary>
    protected virtual IEnumerable<IValueSource> CreatePairs() {
        var pairs = new List<IValueSource>(Nodes.Count / 2);
        foreach (LayoutNode node in Nodes) {
            LayoutNode parent = node.parent;
            if (node.depth >= parent.depth)
                continue;
            pairs.Add(new IntTriple(node.item.id, parent.item.id, 0));
        }
        return pairs;
    }

    #endregion // Protected methods
}
