using System;

/// <summary>
/// Questions about a type's place in its hierarchy.
/// </summary>
internal static class ReflectionExtensions
{
    /// <summary>
    /// True when the type, or one of its base types (and, when asked, one of its interfaces), has
    /// the given full name.
    /// </summary>
    public static bool FindTypeInHierarchy(Type type, string fullTypeName, bool searchInterfaces)
    {
        for (Type current = type; current != null; current = current.BaseType)
        {
            if (string.Equals(current.FullName, fullTypeName, StringComparison.Ordinal))
            {
                return true;
            }
        }
        if (searchInterfaces)
        {
            foreach (Type contract in type.GetInterfaces())
            {
                if (string.Equals(contract.FullName, fullTypeName, StringComparison.Ordinal))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
