/*
 * Attribute that names an implementation type plus optional constructor arguments for it. The type
 * is required, and GetArguments returns null when the one-argument constructor was used.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Parameter, AllowMultiple = false)]
internal sealed class ProxyTypeAttribute : Attribute
{
    private readonly Type implementationType;
    private readonly object[] ctorArgs;

    public ProxyTypeAttribute(Type type)
    {
        implementationType = type ?? throw new ArgumentNullException(nameof(type));
    }

    /// <summary>
    /// Chains to the single-argument constructor, so the null check on type runs before the
    /// arguments are stored.
    /// </summary>
    public ProxyTypeAttribute(Type type, params object[] constructorArgument) : this(type)
    {
        ctorArgs = constructorArgument;
    }

    public Type GetTargetType() => implementationType;
    public object[] GetArguments() => ctorArgs;
}
