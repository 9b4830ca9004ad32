using System;
using System.Collections.ObjectModel;

/// <summary>
/// The bound members of one type (the type it is built for), in the order they were added, looked
/// up by their bound name (case-sensitive).
/// </summary>
internal sealed class MemberBindingTable : KeyedCollection<string, PropertyBinding>
{
    public MemberBindingTable(Type declaringType)
        : base(StringComparer.Ordinal)
    {
    }

    protected override string GetKeyForItem(PropertyBinding item)
    {
        return item.GetName();
    }
}
