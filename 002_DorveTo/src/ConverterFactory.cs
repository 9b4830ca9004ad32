/*
 * Provides reflection helpers for serialization: it looks up attributes, decides whether a type
 * has a usable string converter, finds data-contract and data-member attributes across base types,
 * and creates instances through constructors. CreatorCache builds one creator delegate per type.
 * That delegate is a ConstructorInvoker, which picks a constructor by the runtime types of the
 * arguments, or uses a prebuilt parameterless factory when no arguments are passed.
 * ResolveInstance stores each created resolver on its attribute so it is built only once.
 * CreatePlatformAdapter chooses the member accessor factory from IsSecurityCritical, so both
 * creation paths depend on that flag.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;

internal static partial class ConverterFactory
{
    /// <summary>
    /// Lazily filled flag; while it has no value, IsSecurityCritical sets it to false, which makes
    /// CreatePlatformAdapter choose DelegateFactory.
    /// </summary>
    private static bool? _securityCritical;

    private static bool? _homogenousFullTrust;

    /// <summary>
    /// Accessor built from the first matching attribute type in ResolveAssociatedMetadataType and
    /// reused for every later match.
    /// </summary>
    private static global::ConstructorInvoker _metadataTypeAccessor;

    /// <summary>
    /// Memoizes GetCreator per type, so the check for a default constructor and the factory build
    /// happen once per type. Constructor lookup for explicit arguments still runs on every call.
    /// </summary>
    private static readonly Memoizer<Type, Func<object[], object>> CreatorCache =
        new Memoizer<Type, Func<object[], object>>(GetCreator);

    private static readonly Memoizer<Type, Type> AssociatedMetadataTypeCache =
        new Memoizer<Type, Type>(ResolveAssociatedMetadataType);

    public static T GetAttribute<T>(object provider) where T : Attribute
    {
        return AttributeLookup<T>.GetAttribute(provider);
    }

    public static bool TryGetTypeConverter(Type type, out TypeConverter converter)
    {
        converter = TypeDescriptor.GetConverter(type);
        if (converter != null)
        {
            Type converterType = converter.GetType();
            // Returns true only when the converter is not the base TypeConverter, its full name
            // matches none of the three resolved names (ordinal comparison), and it can convert to
            // string. A null converter also gives false.
            if (!string.Equals(converterType.FullName, StringResolver.ResolveString(-1973194356), StringComparison.Ordinal)
                && !string.Equals(converterType.FullName, StringResolver.ResolveString(-1973194305), StringComparison.Ordinal)
                && !string.Equals(converterType.FullName, StringResolver.ResolveString(-1973194386), StringComparison.Ordinal)
                && converterType != typeof(TypeConverter))
            {
                return converter.CanConvertTo(typeof(string));
            }
        }

        return false;
    }

    public static DataContractAttribute GetDataContract(Type type)
    {
        // Walks from the type up through each base type and returns the first
        // DataContractAttribute found, or null once the chain ends.
        for (Type current = type; current != null; current = ReflectionExtensions.GetBaseType(current))
        {
            DataContractAttribute attribute = AttributeLookup<DataContractAttribute>.GetAttribute(current);
            if (attribute != null)
            {
                return attribute;
            }
        }

        return null;
    }

    public static DataMemberAttribute GetDataMember(MemberInfo member)
    {
        if (ReflectionExtensions.GetMemberKind(member) == MemberTypes.Field)
        {
            return AttributeLookup<DataMemberAttribute>.GetAttribute(member);
        }

        // Any member that is not a field is cast to PropertyInfo, so callers must pass only fields
        // or properties.
        PropertyInfo property = (PropertyInfo)member;
        DataMemberAttribute result = AttributeLookup<DataMemberAttribute>.GetAttribute(property);
        if (result == null)
        {
            // A virtual property with no attribute of its own takes the attribute from the
            // matching virtual property on its declaring type or on a base type. The loop stops at
            // the first attribute it finds.
            if (JsonTypeHelper.IsVirtual(property))
            {
                for (Type current = property.DeclaringType; result == null && current != null; current = ReflectionExtensions.GetBaseType(current))
                {
                    PropertyInfo baseProperty = (PropertyInfo)JsonTypeHelper.GetMemberInfoFromType(current, property);
                    if (baseProperty != null && JsonTypeHelper.IsVirtual(baseProperty))
                    {
                        result = AttributeLookup<DataMemberAttribute>.GetAttribute(baseProperty);
                    }
                }
            }
        }

        return result;
    }

    public static ValueSerializer CreateInstance(Type type, object[] args)
    {
        return (ValueSerializer)CreatorCache.GetValue(type)(args);
    }

    public static NameResolverBase CreateResolvedInstance(Type type, object[] args)
    {
        return (NameResolverBase)CreatorCache.GetValue(type)(args);
    }

    public static NameResolverBase ResolveInstance(DescribedAttribute attribute)
    {
        // The instance is created once and kept on the attribute. If TargetType is null, nothing
        // is cached and null is returned. If creation throws, the cache stays empty and the next
        // call tries again.
        if (attribute.GetCache() == null)
        {
            if (attribute.TargetType == null)
            {
                return null;
            }

            attribute.SetCache(CreateResolvedInstance(attribute.TargetType, attribute.ExtraArguments));
        }

        return attribute.GetCache();
    }

    private static Type GetAssociatedMetadataType(Type type)
    {
        return AssociatedMetadataTypeCache.GetValue(type);
    }

    private static Type ResolveAssociatedMetadataType(Type type)
    {
        // Scans the type's attributes for one whose full name equals the resolved string, then
        // reads the named member through the shared accessor. Returns null when no attribute
        // matches.
        foreach (Attribute attribute in JsonTypeHelper.GetAttributes(type, null, true))
        {
            Type attributeType = attribute.GetType();
            if (string.Equals(attributeType.FullName, StringResolver.ResolveString(-1973194472), StringComparison.Ordinal))
            {
                if (_metadataTypeAccessor == null)
                {
                    _metadataTypeAccessor = global::ConstructorInvoker.Create(attributeType, new[] { StringResolver.ResolveString(-1973194010) });
                }

                return (Type)_metadataTypeAccessor.GetValue(attribute, StringResolver.ResolveString(-1973194010));
            }
        }

        return null;
    }

    [SecuritySafeCritical]
    public static bool IsSecurityCritical()
    {
        if (!_securityCritical.HasValue)
        {
            _securityCritical = false;
        }

        return _securityCritical.GetValueOrDefault();
    }

    public static bool IsHomogenousFullTrust()
    {
        // Computed once from the current AppDomain: true only when the domain is both homogenous
        // and fully trusted.
        if (!_homogenousFullTrust.HasValue)
        {
            AppDomain domain = AppDomain.CurrentDomain;
            _homogenousFullTrust = domain.IsHomogenous && domain.IsFullyTrusted;
        }

        return _homogenousFullTrust.GetValueOrDefault();
    }

    /// <summary>
    /// The creator of a type: with arguments it picks the constructor by their types, without
    /// them it uses the parameterless constructor, which a value type always has.
    /// </summary>
    private static Func<object[], object> GetCreator(Type type)
    {
        Func<object> factory = null;
        // A parameterless factory exists only for value types or for types that have a default
        // constructor. Without it, a call with null arguments fails in InvokeWith.
        if (ReflectionExtensions.IsValueTypeKind(type) || JsonTypeHelper.GetDefaultConstructor(type, false) != null)
        {
            factory = CreatePlatformAdapter().CreateFactory<object>(type);
        }

        ConstructorInvoker invoker = new ConstructorInvoker { targetType = type, factory = factory };
        return invoker.InvokeWith;
    }

    public static MemberAccessorFactory CreatePlatformAdapter()
    {
        if (IsSecurityCritical())
        {
            return DynamicEmitter.GetInstance();
        }

        return DelegateFactory.GetInstance();
    }

    private sealed class ConstructorInvoker
    {
        public Type targetType;

        public Func<object> factory;

        internal object InvokeWith(object[] args)
        {
            try
            {
                if (args != null)
                {
                    // Each argument's runtime type selects the constructor. For example, arguments
                    // {1, "a"} look for a constructor taking (Int32, String). A null argument
                    // throws, because it has no type. An empty array also goes through this
                    // lookup, which finds the parameterless constructor instead of using the
                    // cached factory.
                    Type[] types = args.Select(o =>
                    {
                        if (o == null)
                        {
                            throw new InvalidOperationException(StringResolver.ResolveString(-1973194686));
                        }

                        return o.GetType();
                    }).ToArray();

                    ConstructorInfo constructor = targetType.GetConstructor(types);
                    if (constructor != null)
                    {
                        return CreatePlatformAdapter().CreateDelegateInvoker(constructor).Invoke(args);
                    }

                    // No constructor matched the argument types.
                    throw new ProcessingException2(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973194627), CultureInfo.InvariantCulture, targetType));
                }

                // Null arguments need the parameterless factory built in GetCreator.
                if (factory == null)
                {
                    throw new ProcessingException2(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973194690), CultureInfo.InvariantCulture, targetType));
                }

                return factory();
            }
            catch (Exception e)
            {
                throw new ProcessingException2(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973194264), CultureInfo.InvariantCulture, targetType), e);
            }
        }
    }
}
