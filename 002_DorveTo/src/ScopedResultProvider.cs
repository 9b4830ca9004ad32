/*
 * Lazily walks a sequence of items and yields, for each property bag, the entries named by the
 * scopes list, in that list's order. Non-bag items and scopes missing from a bag are skipped, but
 * when strict is set either case throws. The scopes list is read at each bag, so SetScopes must
 * have run first.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Picks the values named by the scopes out of property bags.
/// </summary>
internal sealed class ScopedResultProvider : ElementFilterBase
{
    private List<string> scopes;

    public List<string> GetScopes()
    {
        return this.scopes;
    }

    public void SetScopes(List<string> value)
    {
        this.scopes = value;
    }

    /// <summary>
    /// As an iterator, this runs nothing and throws nothing until the result is enumerated. The
    /// item argument is not used.
    /// </summary>
    public override IEnumerable<Item> EnumerateScopedItems(Item item, IEnumerable<Item> items, bool strict)
    {
        foreach (Item current in items)
        {
            PropertyBag bag = current as PropertyBag;
            if (bag == null)
            {
                if (strict)
                {
                    string quote = StringResolver.ResolveString(-1973322246);
                    throw new ProcessingException2(MessageFormatter.FormatWith(
                        StringResolver.ResolveString(-1973378279),
                        CultureInfo.InvariantCulture,
                        string.Join(StringResolver.ResolveString(-1973322092), this.GetScopes().Select(scope => quote + scope + StringResolver.ResolveString(-1973322246))),
                        current.GetType().Name));
                }
                continue;
            }

            foreach (string scope in this.GetScopes())
            {
                Item value = bag[scope];
                if (value != null)
                {
                    // With scopes a and b and a bag holding only b, non-strict yields b's value,
                    // while strict throws on a before reaching b.
                    yield return value;
                }
                else if (strict)
                {
                    throw new ProcessingException2(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973378226), CultureInfo.InvariantCulture, scope));
                }
            }
        }
    }
}
