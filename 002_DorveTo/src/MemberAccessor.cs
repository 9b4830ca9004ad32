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
}
