/*
 * Adapts a wrapped object to IAttributeProvider by forwarding both attribute queries to
 * JsonTypeHelper.GetAttributes.
 */
using System;
using System.Collections.Generic;

internal sealed class ReflectionAttributeProvider : IAttributeProvider
{
    private readonly object _attributeProvider;

    public ReflectionAttributeProvider(object attributeProvider)
    {
        ArgumentGuard.NotNull(attributeProvider, StringResolver.ResolveString(-1973194076));
        _attributeProvider = attributeProvider;
    }

    public IList<Attribute> GetCustomAttributes(bool inherit)
    {
        // Same call as the typed overload below, with null in place of an attribute type.
        return JsonTypeHelper.GetAttributes(_attributeProvider, null, inherit);
    }

    public IList<Attribute> GetCustomAttributes(Type attributeType, bool inherit)
    {
        return JsonTypeHelper.GetAttributes(_attributeProvider, attributeType, inherit);
    }
}
