using System;

/// <summary>
/// Type questions that the JSON converters ask.
/// </summary>
internal static class JsonTypeHelper
{
    /// <summary>
    /// True for Nullable&lt;T&gt;.
    /// </summary>
    public static bool IsNullableType(Type type)
    {
        return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
    }
}
