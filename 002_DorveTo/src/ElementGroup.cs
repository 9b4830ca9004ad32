using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

/// <summary>
/// A leader sequence with the sequences grouped under it.
/// </summary>
sealed class ElementGroup
{
    readonly ItemSequence leader;
    readonly IReadOnlyList<ItemSequence> members;

    internal ElementGroup( ItemSequence leader, IEnumerable<ItemSequence> members )
    {
        this.leader = leader;
        // Members are copied into a list once, so a lazy source is enumerated only here and later
        // changes to it are not seen.
        this.members = members.ToList();
    }

    public ItemSequence GetLeader()
    {
        return this.leader;
    }

    public IReadOnlyList<ItemSequence> GetMembers()
    {
        return this.members;
    }
}
