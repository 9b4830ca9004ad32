internal static class StringSetUtilities
{
    public static bool AllNonEmptyContained(global::System.Collections.Generic.ISet<string> names0, global::System.Collections.Generic.IEnumerable<string> names1)
    {
        foreach (var n in names1)
        {
            if (names0.Contains(n) || string.IsNullOrEmpty(n))
                continue;

            return false;
        }

        return true;
    }    // static method

    public static global::System.Collections.Generic.HashSet<string> MergeWithDefaultSet(global::System.Collections.Generic.HashSet<string> names)
    {
        return new global::System.Collections.Generic.HashSet<string>(global::System.Linq.Enumerable.Concat(names, CaseInsensitiveNames.Names));
    }

    public static global::System.Collections.Generic.HashSet<string> ParseSpaceDelimitedSet(string names)
    {
        if (string.IsNullOrEmpty(names))
            return new global::System.Collections.Generic.HashSet<string>();

        return new global::System.Collections.Generic.HashSet<string>(names.Split(' '), global::System.StringComparer.OrdinalIgnoreCase);
    }

    public static global::System.Collections.Generic.HashSet<string> ToIgnoreCaseSet(global::System.Collections.Generic.IEnumerable<string> names)
    {
        if (names == null)
            return new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase);

        return new global::System.Collections.Generic.HashSet<string>(names, global::System.StringComparer.OrdinalIgnoreCase);
    }
}
