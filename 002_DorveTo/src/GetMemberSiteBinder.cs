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
}
