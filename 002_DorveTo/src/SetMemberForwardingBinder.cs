using System.Dynamic;
using System.Linq.Expressions;

/// <summary>
/// Sets a member through the inner binder; where the target has no such member, the site gives
/// back SentinelValues.NoResult instead of throwing.
/// </summary>
internal sealed class SetMemberForwardingBinder : SetMemberBinder
{
    private readonly SetMemberBinder innerBinder;

    public SetMemberForwardingBinder(SetMemberBinder binder) : base(binder.Name, binder.IgnoreCase)
    {
        innerBinder = binder;
    }

    public override DynamicMetaObject FallbackSetMember(DynamicMetaObject target, DynamicMetaObject value, DynamicMetaObject errorSuggestion)
    {
        DynamicMetaObject noResult = new DynamicMetaObject(
            Expression.Constant(SentinelValues.NoResult),
            BindingRestrictions.GetTypeRestriction(target.Expression, target.LimitType));
        return innerBinder.FallbackSetMember(target, value, errorSuggestion ?? noResult);
    }
}
