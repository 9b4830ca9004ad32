/*
 * Picks values out of property bags. FindItems walks the given items lazily; from each PropertyBag
 * it yields the entry under Name, or every entry when Name is null. Items that are not bags, and
 * bags lacking the named entry, are skipped unless strict is set, in which case
 * ProcessingException2 is thrown. Because it is an iterator, that exception only surfaces during
 * enumeration, after earlier values have already been yielded.
 */
using System.Collections.Generic;
using System.Globalization;

internal sealed class NamedGroup : ElementFilterBase
{
    private string name;

    public string Name
    {
        get { return this.name; }
        set { this.name = value; }
    }

    public override IEnumerable<Item> FindItems(Item root, IEnumerable<Item> items, bool strict)
    {
        foreach (Item item in items)
        {
            PropertyBag bag = item as PropertyBag;
            if (bag != null)
            {
                if (this.Name != null)
                {
                    Item value = bag[this.Name];
                    // A null lookup result counts as a missing entry.
                    if (value != null)
                        yield return value;
                    else if (strict)
                        throw new ProcessingException2(MessageFormatter.Format(StringResolver.ResolveString(-1973378226), CultureInfo.InvariantCulture, this.Name));
                }
                else
                {
                    // With no Name set, all values of the bag are yielded in the bag's own
                    // enumeration order.
                    foreach (KeyValuePair<string, Item> pair in bag)
                        yield return pair.Value;
                }
            }
            else if (strict)
            {
                // The message uses a fallback string for the name when Name is null.
                throw new ProcessingException2(MessageFormatter.Format(StringResolver.ResolveString(-1973378178), CultureInfo.InvariantCulture, this.Name ?? StringResolver.ResolveString(-1973325070), item.GetType().Name));
            }
        }
    }
}
