/*
 * Ties a checker to a binding and keeps one step list per binding in a static dictionary. The
 * constructor registers that list under a lock. In DEBUG builds, the check methods pop steps from
 * HandleCheck until a zero step, and ValidateSequence throws if any non-zero step came before it.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal struct SequenceChecker : IDisposable
{
    private readonly Factories quantity;

    private static readonly object TraceLock = new object();
    private static readonly Dictionary<Factories, List<SequenceStep>> traces = new Dictionary<Factories, List<SequenceStep>>();

    public SequenceChecker(IBinding binding)
    {
        if (binding == null)
            throw new NullKeyException();

        // The binding is cast through object, so its runtime type must be Factories or the cast
        // throws InvalidCastException.
        this.quantity = (Factories)(object)binding;

        lock (TraceLock)
        {
            // Only the first checker for a binding adds a list, and later checkers reuse it.
            if (!traces.ContainsKey(this.quantity))
                traces.Add(this.quantity, new List<SequenceStep>());
        }
    }

    /// <summary>
    /// Drains all pending sequence steps. Only compiled into DEBUG builds.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    internal void WaitForSequence()
    {
        if (quantity.IsDisposed())
        {
            while (HandleCheck.Pop() != 0)
            {
            }
        }
    }

    /// <summary>
    /// Collects all pending sequence steps and throws if any were left open.
    /// Only compiled into DEBUG builds.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    internal void ValidateSequence()
    {
        if (quantity.IsDisposed())
        {
            var dbcTraces = traces[quantity];
            dbcTraces.Clear();

            SequenceStep trace;

            // The do-while also stores the terminating zero, so a clean run leaves exactly one
            // entry, which is why Count is compared with 1.
            do
            {
                trace = HandleCheck.Pop();
                dbcTraces.Add(trace);
            }
            while (trace != 0);

            if (dbcTraces.Count != 1)
            {
                var sb = new StringBuilder();

                foreach (var dbcTrace in dbcTraces)
                {
                    if (dbcTrace == 0)
                        break;

                    sb.Append(dbcTrace.ToString());
                    sb.Append(StringResolver.ResolveString(-1973322092));
                }

                // Drops the last two characters, which come after the final step appended in the
                // loop.
                sb.Remove(sb.Length - 2, 2);

                throw new ScopeViolationException(sb.ToString());
            }
        }
    }

    public void Dispose()
    {
    }
}
