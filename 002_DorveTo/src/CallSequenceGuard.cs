using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

/// <summary>
///     Keeps a list of recorded calls for each registered object and, in debug builds,
///     checks that exactly one call is pending for it.
/// </summary>
internal struct CallSequenceGuard : IDisposable
{
    private static readonly object s_sync = new object();

    private readonly static Dictionary<Factories, List<RecordedCall>> s_methods = new Dictionary<Factories, List<RecordedCall>>();

    private readonly Factories m_object;

    #region Other

    /// <summary>
    /// Takes every pending call from the call source and discards it.
    /// </summary>
    [Conditional("DEBUG")]
    internal void DrainPending()
    {
        if (m_object.IsErrorChecking())
        {
            do
            {
            }
            while (CallSource.NextCall() != default(RecordedCall));
        }
    }

    /// <summary>
    /// Affirms that exactly one call is pending for the object.
    /// </summary>
    [Conditional("DEBUG")]
    internal void AssertSingleCall()
    {
        if (m_object.IsErrorChecking())
        {
            // This list is reused on every check, so it is cleared before refilling.
            var stackTraces = s_methods[m_object];
            stackTraces.Clear();

            RecordedCall stackTrace;
            do
            {
                // The default RecordedCall marks an empty source. It is still added to the list,
                // so exactly one real pending call gives a count of two.
                stackTrace = CallSource.NextCall();
                stackTraces.Add(stackTrace);
            }
            while (stackTrace != default(RecordedCall));

            // An empty source leaves only the default entry, so the count is one and no exception
            // is raised.
            if (stackTraces.Count != 1)
            {
                var stringBuilder = new StringBuilder();
                foreach (var call in stackTraces)
                {
                    // The list always ends with the default entry, which is left out of the
                    // message.
                    if (call == default(RecordedCall))
                    {
                        break;
                    }

                    stringBuilder.Append(call.ToString());
                    stringBuilder.Append(StringResolver.ResolveString(-1973322092));
                }

                // Drops the trailing separator after the last call. This assumes the separator
                // string is two characters long and that at least one call was appended.
                stringBuilder.Remove(stringBuilder.Length - 2, 2);
                throw new ScopeViolationException(stringBuilder.ToString());
            }
        }
    }

    #endregion Other

    #region Initialization

    public CallSequenceGuard(IBinding binding)
    {
        if (binding == null)
        {
            throw new NullKeyException();
        }

        m_object = (Factories)binding;

        // The dictionary is shared by every instance, so registration is locked. Each object gets
        // one list, however many guards are created for it.
        lock (s_sync)
        {
            if (!s_methods.ContainsKey(m_object))
            {
                s_methods.Add(m_object, new List<RecordedCall>());
            }
        }
    }

    #endregion Initialization

    #region IDisposable

    public void Dispose()
    {
    }

    #endregion IDisposable
}
