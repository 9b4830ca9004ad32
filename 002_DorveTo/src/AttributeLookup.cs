/*
 * Returns the first T attribute that JsonTypeHelper reports for an object, or null when there is
 * none, going through one static Memoizer per closed T.
 */
using System;
using System.Linq;

internal static class AttributeLookup<T> where T : Attribute
{
    private static readonly Memoizer<object, T> _attributeCache =
        new Memoizer<object, T>(document => (T)JsonTypeHelper.GetAttributes(document, typeof(T), true).FirstOrDefault());

    public static T GetAttribute(object document)
    {
        return _attributeCache.GetValue(document);
    }
}
