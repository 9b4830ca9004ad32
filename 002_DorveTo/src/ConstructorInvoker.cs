using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Makes instances of a type and reads and writes its named properties and fields by reflection.
/// </summary>
internal sealed class ConstructorInvoker
{
    private readonly Func<object[], object> _creator;
    private readonly Dictionary<string, MemberInfo> _members;

    private ConstructorInvoker(Func<object[], object> creator, Dictionary<string, MemberInfo> members)
    {
        _creator = creator;
        _members = members;
    }

    /// <summary>
    /// With the parameterless constructor, when the type has one.
    /// </summary>
    public static ConstructorInvoker Create(Type type, params string[] memberNames)
    {
        return Create(type, type.GetConstructor(Type.EmptyTypes), memberNames);
    }

    public static ConstructorInvoker Create(Type type, ConstructorInfo constructor, params string[] memberNames)
    {
        Func<object[], object> creator = null;
        if (constructor != null)
        {
            creator = args => constructor.Invoke(args);
        }
        else if (type.IsValueType)
        {
            creator = args => Activator.CreateInstance(type);
        }

        var members = new Dictionary<string, MemberInfo>(StringComparer.Ordinal);
        foreach (string name in memberNames)
        {
            MemberInfo member = type.GetMember(name, BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m is PropertyInfo || m is FieldInfo);
            if (member == null)
            {
                throw new ArgumentException(string.Format("Type '{0}' has no property or field '{1}'.", type, name));
            }
            members[name] = member;
        }
        return new ConstructorInvoker(creator, members);
    }

    public Func<object[], object> GetCreator()
    {
        return _creator;
    }

    public object GetValue(object target, string member)
    {
        MemberInfo info = _members[member];
        return info is PropertyInfo property ? property.GetValue(target, null) : ((FieldInfo)info).GetValue(target);
    }

    public void SetValue(object target, string member, object value)
    {
        MemberInfo info = _members[member];
        if (info is PropertyInfo property)
        {
            property.SetValue(target, value, null);
        }
        else
        {
            ((FieldInfo)info).SetValue(target, value);
        }
    }
}
