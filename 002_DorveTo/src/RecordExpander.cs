/*
 * Lazily expands a sequence of items. When a limit is set, each item is replaced by the element
 * GetItemAtIndex finds at that index, and null results are skipped. Without a limit,
 * ParameterValue and ConstructorNode items are flattened into their children. Other items are
 * dropped, or raise an exception when includeNull is true.
 */
using System.Collections.Generic;
using System.Globalization;

internal sealed class RecordExpander : ElementFilterBase
{
    private int? limit;

    public int? GetLimit()
    {
        return limit;
    }

    public void SetLimit(int? value)
    {
        limit = value;
    }

    /// <summary>
    /// The root argument is not read. Because the method uses yield, the exception is thrown only
    /// when enumeration reaches the offending item.
    /// </summary>
    public override IEnumerable<Item> ExpandItems(Item root, IEnumerable<Item> current, bool includeNull)
    {
        foreach (Item item in current)
        {
            if (GetLimit().HasValue)
            {
                Item match = GetItemAtIndex(item, includeNull, GetLimit().GetValueOrDefault());
                if (match != null)
                {
                    yield return match;
                }
            }
            else if (item is ParameterValue || item is ConstructorNode)
            {
                foreach (Item child in (IEnumerable<Item>)item)
                {
                    yield return child;
                }
            }
            else if (includeNull)
            {
                throw new ProcessingException2(MessageFormatter.Format(StringResolver.ResolveString(-1973378505), CultureInfo.InvariantCulture, item.GetType().Name));
            }
        }
    }
}
