/*
 * Opens named disposable scopes and logs numeric metrics by name and category.
 */
using System;

internal interface IScopeTracer
{
    IDisposable BeginScope(string name);
    void LogMetric(string name, string category, double value);
}
