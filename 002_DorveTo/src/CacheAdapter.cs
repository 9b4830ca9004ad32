/*
 * Passes frame timing, named scopes and metric values to one PerfTimer, but only while the enabled
 * flag is true. When it is false, BeginFrame and LogMetric do nothing, and EndFrame and BeginScope
 * return null.
 */
using System;

internal sealed class CacheAdapter : ExtentTarget, IScopeTracer
{
    private readonly PerfTimer timer;
    private bool enabled;

    public CacheAdapter()
    {
        timer = new PerfTimer(StringResolver.ResolveString(-1973131248), 1000d);
    }

    void ExtentTarget.BeginFrame()
    {
        if (enabled)
        {
            timer.Start();
        }
    }

    string ExtentTarget.EndFrame()
    {
        if (!enabled)
        {
            // Callers must handle a null report, because that is the result whenever timing is
            // off.
            return null;
        }

        return timer.StopAndReport();
    }

    IDisposable IScopeTracer.BeginScope(string name)
    {
        if (!enabled)
        {
            // A disabled adapter returns null instead of a disposable, so callers that dispose the
            // scope need a null check.
            return null;
        }

        return timer.Measure(name);
    }

    void IScopeTracer.LogMetric(string category, string name, double value)
    {
        if (enabled)
        {
            timer.AddValue(category, name, value);
        }
    }
}
