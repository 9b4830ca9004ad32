using System;
using System.ComponentModel;

/// <summary>
/// Writes a value as text when its type converts to and from a string.
/// </summary>
internal static class TypeNameResolver
{
    /// <summary>
    /// A type is written by its assembly-qualified name; any other value through its type
    /// converter, when that converter can turn it into a string and back.
    /// </summary>
    public static bool TryConvertToString(object value, Type type, out string text)
    {
        if (value is Type valueType)
        {
            text = valueType.AssemblyQualifiedName;
            return true;
        }
        TypeConverter converter = TypeDescriptor.GetConverter(type);
        if (converter != null && !(converter is ComponentConverter) && converter.GetType() != typeof(TypeConverter)
            && converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string)))
        {
            text = converter.ConvertToInvariantString(value);
            return true;
        }
        text = null;
        return false;
    }
}
