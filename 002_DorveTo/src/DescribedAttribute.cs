using System;

/// <summary>
/// An attribute that names a type to create (TargetType, with ExtraArguments for its
/// constructor); the instance created from it is cached on the attribute.
/// </summary>
internal class DescribedAttribute : Attribute
{
    private NameResolverBase cache;

    public Type TargetType { get; set; }

    public object[] ExtraArguments { get; set; }

    public NameResolverBase GetCache()
    {
        return cache;
    }

    public void SetCache(NameResolverBase value)
    {
        cache = value;
    }
}
