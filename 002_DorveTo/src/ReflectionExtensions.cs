using System;

/// <summary>
/// Questions about a type: its kind, and its place in its hierarchy.
/// </summary>
internal static class ReflectionExtensions
{
    public static bool IsValueTypeKind(Type type)
    {
        return type.IsValueType;
    }

    public static bool IsEnumType(Type type)
    {
        return type.IsEnum;
    }

    public static bool IsSealedType(Type type)
    {
        return type.IsSealed;
    }

    public static bool IsInterfaceType(Type type)
    {
        return type.IsInterface;
    }

    public static bool IsAbstractType(Type type)
    {
        return type.IsAbstract;
    }

    /// <summary>
    /// True when the type, or one of its base types (and, when asked, one of its interfaces), has
    /// the given full name.
    /// </summary>
    public static bool FindTypeInHierarchy(Type type, string fullTypeName, bool searchInterfaces)
    {
        for (Type current = type; current != null; current = current.BaseType)
        {
            if (string.Equals(current.FullName, fullTypeName, StringComparison.Ordinal))
            {
                return true;
            }
        }
        if (searchInterfaces)
        {
            foreach (Type contract in type.GetInterfaces())
            {
                if (string.Equals(contract.FullName, fullTypeName, StringComparison.Ordinal))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static Type GetBaseType(Type type)
    {
        return type.BaseType;
    }

    public static System.Reflection.MemberTypes GetMemberKind(System.Reflection.MemberInfo member)
    {
        return member.MemberType;
    }

    /// <summary>
    /// True for a generic type with its type arguments given (List&lt;int&gt;), false for its
    /// definition (List&lt;&gt;) and for a non-generic type.
    /// </summary>
    public static bool IsConstructedGeneric(Type type)
    {
        return type.IsConstructedGenericType;
    }

    public static System.Reflection.Assembly GetAssembly(Type type)
    {
        return type.Assembly;
    }

    public static bool IsPrimitiveType(Type type)
    {
        return type.IsPrimitive;
    }
}
