/*
 * Stores a boolean as an int that changes only through Interlocked calls, so reads and writes are
 * atomic; it can be set and cleared repeatedly.
 */
using System.Threading;

/// <summary>
/// Thread-safe on/off flag.
/// </summary>
internal sealed class OneShotLatch
{
    private int m_state;

    public OneShotLatch(bool isSet)
    {
        SetState(isSet);
    }

    public static implicit operator bool(OneShotLatch latch)
    {
        if (latch == null)
        {
            return false;
        }

        return latch.IsSet();
    }

    public bool IsSet()
    {
        // Comparing 1 with 1 leaves the value unchanged and returns it atomically.
        return Interlocked.CompareExchange(ref m_state, 1, 1) == 1;
    }

    public void SetState(bool isSet)
    {
        if (isSet)
        {
            Interlocked.CompareExchange(ref m_state, 1, 0);
            return;
        }

        Interlocked.CompareExchange(ref m_state, 0, 1);
    }
}
