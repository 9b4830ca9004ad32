using System.Dynamic;

internal sealed class GetMemberSiteBinder : GetMemberBinder
{
    private readonly GetMemberBinder innerBinder;

    /// <summary>
    /// Reuses the wrapped binder's member name and case sensitivity, so both bind the same member.
    /// </summary>
    public GetMemberSiteBinder(GetMemberBinder binder) : base(binder.Name, binder.IgnoreCase)
    {
        this.innerBinder = binder;
    }

    /// <summary>
    /// The member is looked up as the wrapped binder looks it up.
    /// </summary>
    public override DynamicMetaObject FallbackGetMember(DynamicMetaObject target, DynamicMetaObject errorSuggestion)
    {
        // A member the target lacks gives SentinelValues.NoResult, as the set binder does.
        return innerBinder.FallbackGetMember(target, errorSuggestion ?? new DynamicMetaObject(
            System.Linq.Expressions.Expression.Constant(SentinelValues.NoResult),
            BindingRestrictions.GetTypeRestriction(target.Expression, target.LimitType)));
    }
}
