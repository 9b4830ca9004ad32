/*
 * Keeps trace messages in memory as formatted lines and holds at most the 1000 most recent. A
 * single lock object guards the queue in Write, GetMessages and ToString, so threads can write and
 * read the same log concurrently.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

internal sealed class MessageLog3 : ITraceWriter
{
    private readonly Queue<string> _messages;
    private readonly object _sync;
    private TraceLevel _level;

    public MessageLog3()
    {
        // The level starts at Verbose until SetLevel changes it.
        SetLevel(TraceLevel.Verbose);
        _messages = new Queue<string>();
        _sync = new object();
    }

    public TraceLevel GetLevel()
    {
        return _level;
    }

    public void SetLevel(TraceLevel level)
    {
        _level = level;
    }

    public void Write(TraceLevel level, string message, Exception exception)
    {
        var builder = new StringBuilder();
        // Each line is a timestamp, a separator, the level name, another separator and the
        // message; it is built outside the lock, so the lock covers only the queue update.
        builder.Append(DateTime.Now.ToString(StringResolver.ResolveString(-1973193986), CultureInfo.InvariantCulture));
        builder.Append(StringResolver.ResolveString(-1973307195));
        builder.Append(level.ToString(StringResolver.ResolveString(-1973325188)));
        builder.Append(StringResolver.ResolveString(-1973307195));
        builder.Append(message);
        var line = builder.ToString();

        lock (_sync)
        {
            // When full, the oldest line is dropped before the new one is added, so the count
            // never goes above 1000.
            if (_messages.Count >= 1000)
            {
                _messages.Dequeue();
            }
            _messages.Enqueue(line);
        }
    }

    public IEnumerable<string> GetMessages()
    {
        // Returns a copy taken under the lock, so enumerating while another thread writes is safe.
        lock (_sync)
        {
            // ToArray returns a snapshot, so later writes do not affect what the caller
            // enumerates.
            return _messages.ToArray();
        }
    }

    public override string ToString()
    {
        lock (_sync)
        {
            var builder = new StringBuilder();
            foreach (var line in _messages)
            {
                // Lines are joined with newlines and no trailing one; an empty log gives an empty
                // string.
                if (builder.Length > 0)
                {
                    builder.AppendLine();
                }
                builder.Append(line);
            }
            return builder.ToString();
        }
    }
}
