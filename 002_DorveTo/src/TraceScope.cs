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
    private static readonly Dictionary<Factories, List<TraceEntry>> Traces = new Dictionary<Factories, List<TraceEntry>>();

    private readonly Factories m_factories;

    public TraceScope(IBinding binding)
    {
        if (binding == null)
        {
            throw new NullKeyException();
        }

        m_factories = (Factories)binding;

        lock (SyncRoot)
        {
            if (!Traces.ContainsKey(m_factories))
            {
                Traces.Add(m_factories, new List<TraceEntry>());
            }
        }
    }

    [Conditional("DEBUG")]
    internal void DrainTrace()
    {
        if (!m_factories.IsTracing())
        {
            return;
        }

        while (ExportCheck.PopEntry() != TraceEntry.None)
        {
        }
    }

    [Conditional("DEBUG")]
    internal void VerifyTrace()
    {
        if (!m_factories.IsTracing())
        {
            return;
        }

        List<TraceEntry> entries = Traces[m_factories];
        entries.Clear();

        TraceEntry entry;
        do
        {
            entry = ExportCheck.PopEntry();
            entries.Add(entry);
        }
        while (entry != TraceEntry.None);

        if (entries.Count != 1)
        {
            var builder = new StringBuilder();
            foreach (TraceEntry item in entries)
            {
                if (item == TraceEntry.None)
                {
                    break;
                }

                builder.Append(item.ToString());
                builder.Append(StringResolver.ResolveString(-1973322092));
            }

            builder.Remove(builder.Length - 2, 2);
            throw new ScopeViolationException(builder.ToString());
        }
    }

    public void Dispose()
    {
    }
}
