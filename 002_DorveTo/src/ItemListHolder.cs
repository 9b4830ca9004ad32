/*
 * Serializable holder pairing a name with a list of member records, storing each value exactly as
 * passed in.
 */
using System;
using System.Collections.Generic;

[Serializable]
sealed class ItemListHolder
{
    private IReadOnlyList<MemberRecord> _items;
    private string _name;

    public IReadOnlyList<MemberRecord> GetItems() => _items;

    public void SetItems(IReadOnlyList<MemberRecord> items) => _items = items;

    public string GetName() => _name;

    public void SetName(string name) => _name = name;
}
