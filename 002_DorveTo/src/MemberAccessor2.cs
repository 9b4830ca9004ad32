/*
 * Stores a member given at construction and rejects null through the argument guard; the getter
 * and setter fields start unset.
 */
using System;
using System.Reflection;

internal sealed class MemberAccessor2 : IBindingHandler
{
    private readonly MemberInfo member;
    private Func<object, object> getter;
    private Action<object, object> setter;

    public MemberAccessor2(MemberInfo member)
    {
        ArgumentGuard.NotNull(member, StringResolver.ResolveString(-1973382299));

        this.member = member;
    }
}
