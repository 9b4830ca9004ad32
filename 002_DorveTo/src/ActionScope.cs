/*
 * Checks, in debug builds, that no step results are left pending for an owner whose error checking
 * is on. Each scope casts its binding to Factories and makes sure a per-owner result list exists
 * in the shared dictionary. DrainPending reads StepSource.Next until None and discards what it
 * reads. VerifyCompleted reads the same way into the owner's list and throws if anything came
 * before None. Dispose does nothing, so a using block only marks the scope's extent.
 */
using System;
using System.Diagnostics;

/// <summary>
/// Debug-only check that an owner with error checking on leaves no pending step results behind.
/// </summary>
internal struct ActionScope : IDisposable
{
    readonly Factories owner;

    static readonly object SyncRoot = new object();

    static readonly System.Collections.Generic.Dictionary<Factories, System.Collections.Generic.List<StepResult2>> Dictionary = new System.Collections.Generic.Dictionary<Factories, System.Collections.Generic.List<StepResult2>>();

    public ActionScope(IBinding binding)
    {
        if (binding == null)
        {
            throw new NullKeyException();
        }

        owner = (Factories)(object)binding;

        lock (SyncRoot)
        {
            if (!Dictionary.ContainsKey(owner))
            {
                Dictionary.Add(owner, new System.Collections.Generic.List<StepResult2>());
            }
        }
    }

    [Conditional("DEBUG")]
    internal void DrainPending()
    {
        if (owner.IsErrorChecking())
        {
            while (StepSource.Next() != StepResult2.None)
            {
            }
        }
    }

    [Conditional("DEBUG")]
    internal void VerifyCompleted()
    {
        if (owner.IsErrorChecking())
        {
            var results = Dictionary[owner];

            results.Clear();

            StepResult2 result;
            do
            {
                result = StepSource.Next();

                results.Add(result);
            }
            while (result != StepResult2.None);

            // A count of 1 means only the None terminator was read; for results A, B, None the
            // exception message lists A and B.
            if (results.Count != 1)
            {
                var builder = new System.Text.StringBuilder();
                foreach (var entry in results)
                {
                    if (entry == StepResult2.None)
                    {
                        break;
                    }

                    builder.Append(entry.ToString());
                    builder.Append(StringResolver.ResolveString(-1973322092));
                }

                builder.Remove(builder.Length - 2, 2);

                throw new ScopeViolationException(builder.ToString());
            }
        }
    }

    public void Dispose()
    {
    }
}
