using System;
using System.Reflection;

internal sealed class MemberAccessor : IBindingHandler
{
    private readonly MemberInfo member;
    private Func<object, object> getter;
    private Action<object, object> setter;

    public MemberAccessor(MemberInfo member)
    {
        ArgumentGuard.NotNull(
            member,
            nameof(member));

        this.member = member;
    }

    /// <summary>
    /// Writes the member (a field or a property) on the target; the setter is made on first use.
    /// </summary>
    public void Bind(object target, object value)
    {
        if (setter == null)
        {
            var field = member as FieldInfo;
            setter = field != null ? (Action<object, object>)field.SetValue : (t, v) => ((PropertyInfo)member).SetValue(t, v, null);
        }
        setter(target, value);
    }

    /// <summary>
    /// Reads the member from the target; the getter is made on first use.
    /// </summary>
    public object Resolve(object key)
    {
        if (getter == null)
        {
            var field = member as FieldInfo;
            getter = field != null ? (Func<object, object>)field.GetValue : t => ((PropertyInfo)member).GetValue(t, null);
        }
        return getter(key);
    }
}
