/*
 * Checks GlApi error codes per owner, and only in DEBUG builds. The constructor registers an empty
 * code list for its owner under a lock. Reset clears any pending codes, and Verify collects the
 * codes raised since then and throws ScopeViolationException if there are any. Dispose does
 * nothing, so a using block only marks the scope.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

internal struct ScopedTrace : System.IDisposable
{
    private static readonly object SyncRoot = new object();
    private static readonly Dictionary<Factories, List<ResultCode3>> Errors = new Dictionary<Factories, List<ResultCode3>>();
    private readonly Factories _owner;

    /// <summary>
    /// Drains GlApi.GetError until it returns 0, so Verify sees only codes raised afterwards. Calls
    /// vanish outside DEBUG builds.
    /// </summary>
    [Conditional("DEBUG")]
    internal void Reset()
    {
        if (_owner.IsErrorChecking())
        {
            do
            {

            } while (GlApi.GetError() != 0);
        }
    }

    [Conditional("DEBUG")]
    internal void Verify()
    {
        if (!_owner.IsErrorChecking())
        {
            return;
        }
        // The list gets every code up to and including the terminating 0, so a count of 1 means no
        // error was pending.
        List<ResultCode3> list = Errors[_owner];
        list.Clear();
        ResultCode3 item;
        do
        {
            item = GlApi.GetError();
            list.Add(item);
        } while (item != 0);
        if (list.Count == 1)
        {
            return;
        }
        var message = new StringBuilder();
        foreach (ResultCode3 code in list)
        {
            // The trailing 0 ends the message, so only real error codes are listed.
            if (code == 0)
            {
                break;
            }
            message.Append(code.ToString());
            message.Append(StringResolver.ResolveString(-1973322092));
        }
        message.Remove(message.Length - 2, 2);
        throw new ScopeViolationException(message.ToString());
    }

    public ScopedTrace(IBinding binding)
    {
        // A null binding throws NullKeyException. Otherwise the cast needs the binding to be a
        // Factories value.
        if (binding == null)
        {
            throw new NullKeyException();
        }
        _owner = (Factories)binding;
        object obj = SyncRoot;
        Monitor.Enter(obj);
        try
        {
            if (!Errors.ContainsKey(_owner))
            {
                Errors.Add(_owner, new List<ResultCode3>());
            }
        }
        finally
        {
            Monitor.Exit(obj);
        }
    }

    public void Dispose()
    {
    }
}
