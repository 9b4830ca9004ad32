using System;

/// <summary>
/// Sorts types for serialization.
/// </summary>
internal static class TypeClassifier
{
    /// <summary>
    /// True for a type whose values convert to and from the base types (IConvertible), or a
    /// Nullable&lt;T&gt; of one.
    /// </summary>
    public static bool IsSimpleType(Type type)
    {
        if (JsonTypeHelper.IsNullableType(type))
        {
            type = Nullable.GetUnderlyingType(type);
        }
        return typeof(IConvertible).IsAssignableFrom(type);
    }
}
