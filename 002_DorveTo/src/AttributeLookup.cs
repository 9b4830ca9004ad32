using System;

/// <summary>
/// Gets the attribute of type T on an object, going through a cache keyed by that object.
/// </summary>
internal static class AttributeLookup<T> where T : Attribute
{
    private static readonly Memoizer<object, T> _attributeCache;

    public static T GetAttribute(object document)
    {
        return _attributeCache.GetValue(document);
    }
}
