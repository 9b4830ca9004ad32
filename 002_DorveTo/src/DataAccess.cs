/*
 * Static facade over a single session fetched once from the primary provider; each lookup forwards
 * its integer id to that session unchanged.
 */
using System;

internal sealed class DataAccess
{
    private static readonly IIndexedLookup session = ServiceLocator.GetPrimaryProvider().GetSession();

    public static DeviceInfo2 GetRecord(int id)
    {
        return session.GetItem(id);
    }

    public static DeviceState GetSummary(int id)
    {
        return session.GetPoint(id);
    }

    public static Guid GetIdentifier(int id)
    {
        return session.GetIdentifier(id);
    }
}
