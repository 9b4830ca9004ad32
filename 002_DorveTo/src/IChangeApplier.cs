/*
 * Applies add, update and remove changes to an IPropertyProvider target. Each of the three calls
 * takes the same read-only flag collection and a notify switch.
 */
using System.Collections.Generic;

internal interface IChangeApplier
{
    void ApplyAdd(IPropertyProvider target, IReadOnlyCollection<IFlagProvider2> flags, bool notify);
    void ApplyUpdate(IPropertyProvider target, IReadOnlyCollection<IFlagProvider2> flags, bool notify);
    void ApplyRemove(IPropertyProvider target, IReadOnlyCollection<IFlagProvider2> flags, bool notify);
}
