/*
 * Forwards frame timing and traced scopes to a PerfTimer only while the enabled flag is set;
 * otherwise each call does nothing. The members are explicit interface implementations, reachable
 * only through ExtentTarget or ITracingScope references.
 */
using System;

internal sealed class TelemetryReporter : ExtentTarget, ITracingScope
{
private readonly PerfTimer logger;
private bool enabled;

public TelemetryReporter()
{
this.logger = new PerfTimer(StringResolver.ResolveString(-1973125275), 1000d);
}

void ExtentTarget.BeginFrame()
{
if (this.enabled)
this.logger.Start();
}

string ExtentTarget.EndFrame()
{
if (!this.enabled)
return null;

return this.logger.StopAndReport();
}

/// <summary>
/// Returns null when disabled, and a using statement over a null value is still valid.
/// </summary>
IDisposable ITracingScope.BeginScope(string path)
{
if (!this.enabled)
return null;

return this.logger.Measure(path);
}

void ITracingScope.LogMetric(string path, string line, double x)
{
if (this.enabled)
this.logger.AddValue(path, line, x);
}

}
