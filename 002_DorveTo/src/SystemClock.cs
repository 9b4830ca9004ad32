/*
 * Implements IClock by returning the current UTC time from DateTime.UtcNow.
 */
using System;

internal sealed class SystemClock : IClock
{
    public DateTime GetUtcNow()
    {
        return DateTime.UtcNow;
    }
}
