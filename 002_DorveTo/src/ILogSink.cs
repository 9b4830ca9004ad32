/*
 * A generic sink for ILogEntry entries. It adds typed entries, writes plain messages with an
 * optional source or context, lists or clears the entries, and exposes a MessageSeverity Level.
 */
using System.Collections.Generic;
using App.Views;

internal interface ILogSink<TEntry> where TEntry : ILogEntry
{
    void Add(TEntry entry);
    void Clear();
    void Write(string message);
    void WriteWithSource(string message, string source);
    void WriteWithContext(string message, string context);
    IList<TEntry> GetEntries();

    MessageSeverity Level { get; }
}
