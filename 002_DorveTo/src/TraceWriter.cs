/*
 * Sends a string to Trace's listeners; defining TRACE keeps the conditional Trace.WriteLine call
 * compiled in.
 */
#define TRACE

using System.Diagnostics;

internal sealed class TraceWriter
{
    public static void WriteTrace(string a)
    {
        Trace.WriteLine(a);
    }
}
