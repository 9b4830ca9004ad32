/*
 * Hands out one shared SharedResource and builds a fresh one once eight hours have passed since
 * the last creation, timed by the given clock or by SystemClock when none is given.
 */
using System;

internal sealed class ExpiringInstance
{
    private static SharedResource _instance;

    private static DateTime _expiresAt;

    private static readonly TimeSpan Lifetime = TimeSpan.FromHours(8d);

    private static object _syncRoot = new object();

    public static SharedResource GetInstance(IClock clock)
    {
        if (clock == null)
        {
            clock = new SystemClock();
        }

        lock (_syncRoot)
        {
            // Expiry is strict: at exactly _expiresAt a new instance is created.
            if (_instance != null && _expiresAt > clock.GetUtcNow())
            {
                return _instance;
            }

            _instance = new SharedResource();
            _expiresAt = clock.GetUtcNow() + Lifetime;
            return _instance;
        }
    }
}
