/*
 * Checks in debug builds that MarkerSource.NextEvent has no pending events. The constructor casts
 * the binding to Factories, which throws if the binding is another type, and registers it in a
 * static dictionary shared by every scope. Drain discards pending events, while VerifyDrained
 * collects them into that binding's list and throws if any were pending. Both act only when the
 * binding reports error checking. Calls to them are dropped unless DEBUG is defined where they are
 * made.
 */
using System;

internal struct DebugScope : IDisposable
{
    private readonly Factories streamControl;

    public DebugScope(IBinding binding)
    {
        if (binding == null)
        {
            throw new NullKeyException();
        }

        this.streamControl = (Factories)(object)binding;

        // The lock keeps concurrent constructors from adding the same key twice, so later scopes
        // for a binding reuse its first list.
        lock (MutexLock)
        {
            if (!accessControls.ContainsKey(this.streamControl))
            {
                accessControls.Add(this.streamControl, new System.Collections.Generic.List<TraceEvent>());
            }
        }
    }

    [System.Diagnostics.Conditional("DEBUG")]
    internal void Drain()
    {
        if (!streamControl.IsErrorChecking())
        {
            return;
        }

        do
        {
        }
        while (MarkerSource.NextEvent() != 0);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    internal void VerifyDrained()
    {
        if (streamControl.IsErrorChecking())
        {
            var calls = accessControls[streamControl];

            calls.Clear();
            TraceEvent call;
            do
            {
                call = (TraceEvent)MarkerSource.NextEvent();
                calls.Add(call);
            }
            while (call != TraceEvent.None);

            // A lone entry is the terminating None. For events A, B, None the count is 3, and the
            // message becomes "A, B" once the trailing separator is removed.
            if (calls.Count != 1)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

                foreach (var value in calls)
                {
                    if (value == TraceEvent.None)
                    {
                        break;
                    }

                    stringBuilder.Append(value.ToString());
                    stringBuilder.Append(", ");
                }

                stringBuilder.Remove(stringBuilder.Length - 2, 2);

                throw new ScopeViolationException(stringBuilder.ToString());
            }
        }
    }

    private static readonly object MutexLock = new object();
    private static readonly System.Collections.Generic.Dictionary<Factories, System.Collections.Generic.List<TraceEvent>> accessControls = new System.Collections.Generic.Dictionary<Factories, System.Collections.Generic.List<TraceEvent>>();

    public void Dispose()
    {
    }
}
