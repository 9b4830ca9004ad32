using System;
using System.Dynamic;
using System.Runtime.CompilerServices;

/// <summary>
/// Reads and writes members of dynamic objects through cached call sites
/// </summary>
internal sealed class DynamicMemberAccessor : SelectionState
{
    private readonly MemberBindingTable _bindingTable;

    /// <summary>
    /// Maps member names before they are looked up
    /// </summary>
    private Func<string, string> _nameMapper;

    /// <summary>
    /// Call sites are built once per member name and reused, so repeated access to the same name
    /// skips creating a new binder.
    /// </summary>
    private readonly Memoizer<string, CallSite<Func<CallSite, object, object>>> _getSites =
        new Memoizer<string, CallSite<Func<CallSite, object, object>>>(CreateGetSite);

    private readonly Memoizer<string, CallSite<Func<CallSite, object, object, object>>> _setSites =
        new Memoizer<string, CallSite<Func<CallSite, object, object, object>>>(CreateSetSite);

    public DynamicMemberAccessor(Type type) : base(type)
    {
        Category = InitPhase.Ready;
        _bindingTable = new MemberBindingTable(UnderlyingType);
    }

    public MemberBindingTable GetBindingTable()
    {
        return _bindingTable;
    }

    /// <summary>
    /// Gets the name mapper
    /// </summary>
    public Func<string, string> GetNameMapper()
    {
        return _nameMapper;
    }

    /// <summary>
    /// Sets the name mapper
    /// </summary>
    public void SetNameMapper(Func<string, string> nameMapper)
    {
        _nameMapper = nameMapper;
    }

    /// <summary>
    /// The binder is created with DynamicExtensions as its context type, which decides which
    /// members the binder treats as accessible.
    /// </summary>
    private static CallSite<Func<CallSite, object, object>> CreateGetSite(string name)
    {
        return CallSite<Func<CallSite, object, object>>.Create(
            new GetMemberSiteBinder(
                (GetMemberBinder)DynamicExtensions.DynamicBinderFactory.CreateGetBinder(name, typeof(DynamicExtensions))));
    }

    private static CallSite<Func<CallSite, object, object, object>> CreateSetSite(string name)
    {
        return CallSite<Func<CallSite, object, object, object>>.Create(
            new SetMemberForwardingBinder(
                (SetMemberBinder)DynamicExtensions.DynamicBinderFactory.CreateSetBinder(name, typeof(DynamicExtensions))));
    }

    /// <summary>
    /// This handler is attempting to determine a value of a member
    /// </summary>
    internal bool TryGetMember(IDynamicMetaObjectProvider target, string name, out object result)
    {
        ArgumentGuard.NotNull(target, StringResolver.ResolveString(-1973381890));

        // The name mapper is not applied here, so the site is looked up by the raw name passed in.
        var site = _getSites.GetValue(name);
        var value = site.Target(site, target);

        // NoResult marks a member the target could not resolve; a member whose actual value is
        // null still counts as found.
        if (value != SentinelValues.NoResult)
        {
            result = value;
            return true;
        }

        result = null;
        return false;
    }

    /// <summary>
    /// This handler is attempting to assign a value to a member
    /// </summary>
    internal bool TrySetMember(IDynamicMetaObjectProvider target, string name, object value)
    {
        ArgumentGuard.NotNull(target, StringResolver.ResolveString(-1973381890));

        var site = _setSites.GetValue(name);

        // True unless the binder reports NoResult, so a failed assignment returns false instead of
        // throwing.
        return site.Target(site, target, value) != SentinelValues.NoResult;
    }
}
