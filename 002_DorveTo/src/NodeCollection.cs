using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Node that holds a collection of child nodes.
/// </summary>
internal sealed class NodeCollection : ObjectNode, IEnumerable<ObjectNode>
{
    /// <summary>
    /// List of child nodes.
    /// </summary>
    private readonly List<ObjectNode> _MapObjects = new List<ObjectNode>();

    /// <summary>
    /// Default constructor
    /// </summary>
    public NodeCollection()
    {
    }

    /// <summary>
    /// Add specified object to sub elements.
    /// </summary>
    /// <param name="value"></param>
    public void AddChild(ObjectNode value)
    {
        //////////////////////////////
        // Add Element
        //////////////////////////////
        _MapObjects.Add(value);

        //////////////////////////////
        // Set parent property on value
        //////////////////////////////
        value.SetParent(this);
    }

    public override NodeKind GetKind()
    {
        // Reports the Array kind, even when the collection has no children.
        return NodeKind.Array;
    }

    /// <summary>
    /// Methods to enumerate child nodes.
    /// </summary>
    /// <returns></returns>
    public IEnumerator<ObjectNode> GetEnumerator()
    {
        // Enumerates the live list, so adding a child while enumerating makes the enumerator throw
        // on its next step.
        return this._MapObjects.GetEnumerator();
    }

    /// <summary>
    /// Methods to enumerate child nodes.
    /// </summary>
    /// <returns></returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
        // The non-generic path delegates to the typed enumerator, so both walk the same list in
        // insertion order.
        return this.GetEnumerator();
    }
}
