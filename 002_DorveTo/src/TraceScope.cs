/*
 * Keeps one shared list per Factories key in a static dictionary and checks GL error state for
 * that key. The constructor registers the key under a lock. DrainTrace discards all pending
 * errors, and VerifyTrace collects them and throws if any were pending. Both skip their work
 * unless error checking is on, and calls to them are removed from non-DEBUG builds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

/// <summary>
/// Checks in debug builds that no trace entries are left behind for a binding.
/// </summary>
internal struct TraceScope : IDisposable
{
    private static readonly object SyncRoot = new object();
    private static readonly Dictionary<Factories, List<ResultCode3>> Traces = new Dictionary<Factories, List<ResultCode3>>();

    private readonly Factories m_factories;

    public TraceScope(IBinding binding)
    {
        if (binding == null)
        {
            throw new NullKeyException();
        }

        // A binding that is not a Factories throws InvalidCastException here.
        m_factories = (Factories)binding;

        lock (SyncRoot)
        {
            if (!Traces.ContainsKey(m_factories))
            {
                Traces.Add(m_factories, new List<ResultCode3>());
            }
        }
    }

    [Conditional("DEBUG")]
    internal void DrainTrace()
    {
        if (!m_factories.IsErrorChecking())
        {
            return;
        }

        while (GlApi.GetError() != ResultCode3.NoError)
        {
        }
    }

    [Conditional("DEBUG")]
    internal void VerifyTrace()
    {
        if (!m_factories.IsErrorChecking())
        {
            return;
        }

        List<ResultCode3> entries = Traces[m_factories];
        entries.Clear();

        ResultCode3 entry;
        do
        {
            entry = GlApi.GetError();
            entries.Add(entry);
        }
        while (entry != ResultCode3.NoError);

        // Count 1 means only NoError came back; errors A and B give [A, B, NoError], a count of 3,
        // and a message listing A and B.
        if (entries.Count != 1)
        {
            var builder = new StringBuilder();
            foreach (ResultCode3 item in entries)
            {
                if (item == ResultCode3.NoError)
                {
                    break;
                }

                builder.Append(item.ToString());
                builder.Append(StringResolver.ResolveString(-1973322092));
            }

            // Drops the two characters appended after the last entry.
            builder.Remove(builder.Length - 2, 2);
            throw new ScopeViolationException(builder.ToString());
        }
    }

    public void Dispose()
    {
    }
}
