using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

/// <summary>
/// Resolves serialized assembly and type names to loaded types, and writes a type back as its
/// assembly full name plus full type name.
/// </summary>
internal sealed class ShimSerializationBinder : SerializationBinder, ITypeNameBinder
{
    private readonly Memoizer<Pair<string, string>, Type> _fixMemo;
    public ShimSerializationBinder()
    {
        // Every lookup goes through this memo, so each assembly and type name pair is resolved
        // once and then reused, including type arguments of generic types.
        _fixMemo = new Memoizer<Pair<string, string>, Type>(ResolveType);
    }
    internal static readonly ShimSerializationBinder Default = new ShimSerializationBinder();
    private Type ResolveType(Pair<string, string> k)
    {
        string ass = k.First;
        string type = k.Second;
        if (ass != null)
        {
            Assembly assembly = null;
#pragma warning disable S3267
            // Only loaded assemblies are searched, matched by full name or by simple name; an
            // assembly that is not loaded yet is never loaded here.
            if (assembly == null)
            {
                foreach (Assembly item in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (item.FullName == ass || item.GetName().Name == ass)
                    {
                        assembly = item;
                        break;
                    }
                }
            }
#pragma warning restore S3267
            if (assembly == null) { throw new ApiException(MessageFormatter.FormatWith("Argument {0} not found", CultureInfo.InvariantCulture, ass)); }
            Type Type = assembly.GetType(type);
            if (Type == null)
            {
                // A backtick marks a generic name whose bracketed type arguments GetType could not
                // resolve, so the name is split and built by hand.
                if (type.IndexOf('`') >= 0)
                {
                    try
                    {
                        Type = GetNestedTypeRecursively(type, assembly);
                    }
                    catch (Exception ex)
                    {
                        throw new ApiException(MessageFormatter.FormatWith("Not found {0} in assembly {1}", CultureInfo.InvariantCulture, type, assembly.FullName), ex);
                    }
                }
                if (Type == null) { throw new ApiException(MessageFormatter.FormatWith("Not found {0} in assembly {1}", CultureInfo.InvariantCulture, type, assembly.FullName)); }
            }
            return Type;
        }
        // With no assembly name, the lookup falls back to Type.GetType on the type name alone.
        return Type.GetType(type);
    }

    private Type GetNestedTypeRecursively(string typeName, Assembly assembly)
    {
        Type Type = null;
        // Everything before the first '[' is the generic definition; for example "List`1[[Int32,
        // mscorlib]]" gives "List`1".
        int firstGenericTypeParamIDx = typeName.IndexOf('[');
        if (firstGenericTypeParamIDx >= 0)
        {
            string genericTypeName = typeName.Substring(0, firstGenericTypeParamIDx);
            Type genericTypeDefinition = assembly.GetType(genericTypeName);
            if (genericTypeDefinition != null)
            {
                List<Type> genericTypeParams = new List<Type>();
                int n = 0; int typeStartIDx = 0;
                // The scan stops before the last character, which closes the outer argument list.
                for (int endIdx = typeName.Length - 1, i = (firstGenericTypeParamIDx + 1); i < endIdx; i++)
                {
                    char c = typeName[i];
                    switch (c)
                    {
                        case '[':
                            {
                                // Depth counts brackets; an argument starts only when depth goes
                                // from 0 to 1, so brackets inside nested generic arguments are
                                // skipped.
                                if (n == 0) { typeStartIDx = i + 1; }
                                n++;
                            }
                            continue;
                        case ']':
                            {
                                n--;
                                // When depth returns to 0 one whole argument is complete; it is
                                // resolved recursively through the memo in the same way.
                                if (n == 0)
                                {
                                    var typeSpec = JsonTypeHelper.SplitTypeNameWithAssembly(typeName.Substring(typeStartIDx, i - typeStartIDx));
                                    genericTypeParams.Add(BindToTypeInternal(typeSpec));
                                }
                            }
                            break;
                    }
                }
                // Arguments are collected in the order they appear, which must match the order of
                // the definition's generic parameters.
                Type = genericTypeDefinition.MakeGenericType(genericTypeParams.ToArray());
            }
        }
        return Type;
    }
    private Type BindToTypeInternal(Pair<string, string> v)
    {
        return _fixMemo.GetValue(v);
    }

    public override Type BindToType(string assemblyName, string typeName)
    {
        return BindToTypeInternal(new Pair<string, string>(assemblyName, typeName));
    }


    public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
    {
        assemblyName = serializedType.Assembly.FullName;
        typeName = serializedType.FullName;
    }
}
