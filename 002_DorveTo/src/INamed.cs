/*
 * Exposes a name and accepts a sequence of LookupCache items.
 */
using System.Collections.Generic;

internal interface INamed
{
    string GetName();
    void SetItems(IEnumerable<LookupCache> items);
}
