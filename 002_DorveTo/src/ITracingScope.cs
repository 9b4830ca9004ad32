/*
 * Opens named disposable scopes and logs double-valued metrics by name and category.
 */
using System;

internal interface ITracingScope
{
    IDisposable BeginScope(string name);
    void LogMetric(string name, string category, double value);
}
