using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Type questions that the JSON converters ask, and the attributes that a type or member carries.
/// </summary>
internal static class JsonTypeHelper
{
    /// <summary>
    /// The type itself, or for a by-reference type (ref T) the type it refers to.
    /// </summary>
    public static Type Unwrap(Type type)
    {
        return type.IsByRef ? type.GetElementType() : type;
    }

    /// <summary>
    /// True when a value of the type can be null: a reference type or Nullable&lt;T&gt;.
    /// </summary>
    public static bool AllowsNull(Type type)
    {
        return !type.IsValueType || IsNullableType(type);
    }

    /// <summary>
    /// The runtime type of a value, or null for null.
    /// </summary>
    public static Type GetObjectType(object value)
    {
        return value?.GetType();
    }

    /// <summary>
    /// True for Nullable&lt;T&gt;.
    /// </summary>
    public static bool IsNullableType(Type type)
    {
        return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
    }

    /// <summary>
    /// The attributes of a type, member, parameter, module or assembly, of the given type (all when
    /// it is null).
    /// </summary>
    public static IList<Attribute> GetAttributes(object provider, Type attributeType, bool inherit)
    {
        Type wanted = attributeType ?? typeof(Attribute);
        Attribute[] found;
        switch (provider)
        {
            case MemberInfo member:
                found = Attribute.GetCustomAttributes(member, wanted, inherit);
                break;
            case ParameterInfo parameter:
                found = Attribute.GetCustomAttributes(parameter, wanted, inherit);
                break;
            case Module module:
                found = Attribute.GetCustomAttributes(module, wanted, inherit);
                break;
            case Assembly assembly:
                found = Attribute.GetCustomAttributes(assembly, wanted, inherit);
                break;
            default:
                throw new ArgumentException("Cannot get attributes from " + provider + ".");
        }
        return found.ToList();
    }

    /// <summary>
    /// The default value of a type: a zeroed value for a value type, null for a reference type or
    /// Nullable&lt;T&gt;.
    /// </summary>
    public static object CreateDefault(Type type)
    {
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    /// <summary>
    /// The parameterless instance constructor (public only unless nonPublic), or null.
    /// </summary>
    public static ConstructorInfo GetDefaultConstructor(Type type, bool nonPublic)
    {
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
        if (nonPublic)
        {
            flags |= BindingFlags.NonPublic;
        }

        return type.GetConstructors(flags).SingleOrDefault(constructor => constructor.GetParameters().Length == 0);
    }

    /// <summary>
    /// True when the property's getter or setter is virtual.
    /// </summary>
    public static bool IsVirtual(PropertyInfo property)
    {
        MethodInfo getter = property.GetGetMethod(true);
        if (getter != null && getter.IsVirtual)
        {
            return true;
        }

        MethodInfo setter = property.GetSetMethod(true);
        return setter != null && setter.IsVirtual;
    }

    /// <summary>
    /// The member of the given type that matches a member by name and kind (a property also by
    /// its type and index parameters), or null.
    /// </summary>
    public static MemberInfo GetMemberInfoFromType(Type targetType, MemberInfo member)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        if (member is PropertyInfo property)
        {
            Type[] indexTypes = property.GetIndexParameters().Select(parameter => parameter.ParameterType).ToArray();
            return targetType.GetProperty(property.Name, flags, null, property.PropertyType, indexTypes, null);
        }

        return targetType.GetMember(member.Name, member.MemberType, flags).SingleOrDefault();
    }

    /// <summary>
    /// Splits an assembly-qualified type name ("Type[[Arg, ArgAssembly]], Assembly") at its first
    /// comma outside the brackets: the assembly name (null when there is none) and the type name.
    /// </summary>
    public static Pair<string, string> SplitTypeNameWithAssembly(string qualifiedTypeName)
    {
        int depth = 0;
        for (int i = 0; i < qualifiedTypeName.Length; i++)
        {
            switch (qualifiedTypeName[i])
            {
                case '[':
                    depth++;
                    break;
                case ']':
                    depth--;
                    break;
                case ',':
                    if (depth == 0)
                    {
                        return new Pair<string, string>(qualifiedTypeName.Substring(i + 1).Trim(), qualifiedTypeName.Substring(0, i).Trim());
                    }
                    break;
            }
        }

        return new Pair<string, string>(null, qualifiedTypeName.Trim());
    }
}
