internal sealed class LayoutNode {
    internal int depth;
    internal int index;
    internal SegmentNode item;
    internal Ring owner;
    internal LayoutNode parent;
    internal LayoutNode sibling;

    public LayoutNode(SegmentNode item) {
        this.item = item;
    }

    /// <summary>
    /// Only the first node created for an owner becomes its edge. Later nodes leave it unchanged,
    /// and a null owner registers nothing.
    /// </summary>
    public LayoutNode(SegmentNode item, Ring owner) {
        this.item = item;
        this.owner = owner;
        if (owner != null) {
            if (owner.edge == null) {
                owner.edge = this;
            }
        }
    }

    public int GetDepth() {
        return depth;
    }

    public void SetDepth(int value) {
        depth = value;
    }

    public int GetIndex() {
        return index;
    }

    public void SetIndex(int value) {
        index = value;
    }

    public SegmentNode GetItem() {
        return item;
    }

    public void SetItem(SegmentNode value) {
        item = value;
    }

    public Ring GetOwner() {
        return owner;
    }

    public void SetOwner(Ring value) {
        owner = value;
    }

    public LayoutNode GetParent() {
        return parent;
    }

    public void SetParent(LayoutNode value) {
        parent = value;
    }

    public LayoutNode GetSibling() {
        return sibling;
    }

    public void SetSibling(LayoutNode value) {
        sibling = value;
    }

    public override string ToString() {
        return string.Format(StringResolver.ResolveString(-1973034156), depth, item.id);
    }
}
