/*
 * Rejects a name equal to either of two resolved strings under ordinal, case-insensitive
 * comparison; every other name is allowed.
 */
#nullable enable
using System;

internal sealed class NameFilter
{
    public static bool IsAllowedName(string name)
    {
        if (string.Equals(name, StringResolver.ResolveString(-1973308571), StringComparison.OrdinalIgnoreCase))
            return false;

        if (string.Equals(name, StringResolver.ResolveString(-1973308554), StringComparison.OrdinalIgnoreCase))
            return false;

        return true;
    }
}
