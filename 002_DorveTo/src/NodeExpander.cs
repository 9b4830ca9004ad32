using System.Collections.Generic;

internal sealed class NodeExpander : ElementFilterBase
{
    private NodeMatcher root;

    public NodeMatcher GetRoot()
    {
        return root;
    }

    public void SetRoot(NodeMatcher nodeMatcher)
    {
        root = nodeMatcher;
    }

    public override IEnumerable<Item> Expand(Item parent, IEnumerable<Item> items, bool skipVariableCheck)
    {
        foreach (var item in items)
        {
            foreach (var child in item)
            {
                if (GetRoot()
                    .Matches(parent, child))
                {
                    yield return child;
                }
            }
        }
    }
}
