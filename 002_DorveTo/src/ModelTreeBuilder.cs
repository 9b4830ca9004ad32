/*
 * Turns a tree of ModelSource objects into a ModelNode graph. It first builds NamedItems, each
 * keyed by the set of sources folded into it, so sources that reach the same slot, through a merge
 * list or through recursion, share one item. A second pass converts the items to nodes, using a
 * map so that shared or cyclic items become one shared node. Build resets the item collection
 * before building and clears the node map before converting, so each call starts fresh.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class ModelTreeBuilder
{
    private NamedItem _root;
    private ItemByNameCollection _items = new ItemByNameCollection();
    private Dictionary<NamedItem, ModelNode> _nodes = new Dictionary<NamedItem, ModelNode>();

    public ModelNode Build(ModelSource source)
    {
        _items = new ItemByNameCollection();
        _root = BuildNode(null, source);
        _nodes = new Dictionary<NamedItem, ModelNode>();
        return ToModelNode(_root);
    }

    /// <summary>
    /// Returns an item that covers the existing item's sources plus this one, or only this source
    /// when there is no existing item.
    /// </summary>
    public NamedItem BuildNode(NamedItem existing, ModelSource source)
    {
        string key;
        if (existing != null)
        {
            // The source is already folded in, so there is nothing to add.
            if (existing.Sources.Contains(source))
            {
                return existing;
            }
            key = NamedItem.GetKey(existing.Sources.Union(new[] { source }));
        }
        else
        {
            key = NamedItem.GetKey(new[] { source });
        }
        // An item with exactly this source set was already built, so it is reused rather than
        // rebuilt.
        if (_items.Contains(key))
        {
            return _items[key];
        }
        NamedItem item = existing != null ? existing.Extend(source) : new NamedItem(source);
        // The item is registered before its children are built. A source that reaches itself again
        // through properties, items, Next or Previous then finds this item by key at the lookup
        // above and does not recurse forever.
        _items.Add(item);
        BuildChildren(source.Properties, item.Properties);
        BuildChildren(source.AdditionalProperties, item.AdditionalProperties);
        if (source.Items != null)
        {
            for (int i = 0; i < source.Items.Count; i++)
            {
                BuildItem(item, i, source.Items[i]);
            }
        }
        if (source.Next != null)
        {
            BuildNext(item, source.Next);
        }
        if (source.Previous != null)
        {
            BuildPrevious(item, source.Previous);
        }
        if (source.Merged != null)
        {
            // Each merged source widens the accumulated item. The last one returned is what the
            // caller stores.
            foreach (ModelSource merged in source.Merged)
            {
                item = BuildNode(item, merged);
            }
        }
        return item;
    }

    public void BuildChildren(IDictionary<string, ModelSource> sources, IDictionary<string, NamedItem> children)
    {
        if (sources != null)
        {
            foreach (KeyValuePair<string, ModelSource> pair in sources)
            {
                BuildNamedChild(children, pair.Key, pair.Value);
            }
        }
    }

    public void BuildNamedChild(IDictionary<string, NamedItem> children, string name, ModelSource source)
    {
        NamedItem existing;
        // An unknown name leaves existing null, so a fresh item is built for it.
        children.TryGetValue(name, out existing);
        children[name] = BuildNode(existing, source);
    }

    public void BuildItem(NamedItem parent, int index, ModelSource source)
    {
        NamedItem existing = parent.Items.Count > index ? parent.Items[index] : null;
        NamedItem item = BuildNode(existing, source);
        // Add appends at the end rather than at the index. This gives the right position only
        // because items are visited in ascending order from 0.
        if (parent.Items.Count <= index)
        {
            parent.Items.Add(item);
            return;
        }
        parent.Items[index] = item;
    }

    public void BuildPrevious(NamedItem item, ModelSource source)
    {
        item.Previous = BuildNode(item.Previous, source);
    }

    public void BuildNext(NamedItem item, ModelSource source)
    {
        item.Next = BuildNode(item.Next, source);
    }

    private ModelNode ToModelNode(NamedItem item)
    {
        ModelNode node;
        // Returning the cached node lets shared items map to one node and stops cycles.
        if (_nodes.TryGetValue(item, out node))
        {
            return node;
        }
        node = ModelNode.Create(item.Sources);
        // The node is stored before its children are converted, so a cycle back to this item
        // returns this node.
        _nodes[item] = node;
        foreach (KeyValuePair<string, NamedItem> pair in item.Properties)
        {
            // Collections are created only when there is an entry to add, so empty ones stay null
            // on the node.
            if (node.Properties == null)
            {
                node.Properties = new Dictionary<string, ModelNode>();
            }
            node.Properties[pair.Key] = ToModelNode(pair.Value);
        }
        foreach (KeyValuePair<string, NamedItem> pair in item.AdditionalProperties)
        {
            if (node.AdditionalProperties == null)
            {
                node.AdditionalProperties = new Dictionary<string, ModelNode>();
            }
            node.AdditionalProperties[pair.Key] = ToModelNode(pair.Value);
        }
        foreach (NamedItem child in item.Items)
        {
            if (node.Items == null)
            {
                node.Items = new List<ModelNode>();
            }
            node.Items.Add(ToModelNode(child));
        }
        if (item.Previous != null)
        {
            node.Previous = ToModelNode(item.Previous);
        }
        if (item.Next != null)
        {
            node.Next = ToModelNode(item.Next);
        }
        return node;
    }
}
