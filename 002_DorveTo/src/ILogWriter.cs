/*
 * Opens a log session, writes timed entries from named sources, and flushes them.
 */
using System;

internal interface ILogWriter
{
    RecordInfo OpenSession();
    void WriteEntry(string source, string message, DateTime time);
    void Flush();
}
