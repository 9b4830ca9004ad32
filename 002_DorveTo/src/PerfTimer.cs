using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

/// <summary>
/// Times a run and the named scopes within it, and collects named values; when the run took
/// longer than its limit, StopAndReport describes it, else it gives null.
/// </summary>
internal sealed class PerfTimer
{
    private readonly string name;
    private readonly double limitMilliseconds;
    private readonly Stopwatch stopwatch = new Stopwatch();
    private readonly Dictionary<string, double> scopeMilliseconds = new Dictionary<string, double>();
    private readonly List<string> values = new List<string>();

    public PerfTimer(string name, double limitMilliseconds)
    {
        this.name = name;
        this.limitMilliseconds = limitMilliseconds;
    }

    public void Start()
    {
        scopeMilliseconds.Clear();
        values.Clear();
        stopwatch.Restart();
    }

    public string StopAndReport()
    {
        stopwatch.Stop();
        double elapsed = stopwatch.Elapsed.TotalMilliseconds;
        if (elapsed <= limitMilliseconds)
        {
            return null;
        }

        var report = new StringBuilder();
        report.Append(name).Append(": ").Append(elapsed.ToString("0", CultureInfo.InvariantCulture)).Append(" ms");
        foreach (KeyValuePair<string, double> scope in scopeMilliseconds.OrderByDescending(pair => pair.Value))
        {
            report.Append("; ").Append(scope.Key).Append(' ').Append(scope.Value.ToString("0", CultureInfo.InvariantCulture)).Append(" ms");
        }

        foreach (string value in values)
        {
            report.Append("; ").Append(value);
        }

        return report.ToString();
    }

    /// <summary>
    /// Times the scope until the returned object is disposed; repeated scopes of one name add up.
    /// </summary>
    public IDisposable Measure(string scope)
    {
        return new Scope(this, scope, Stopwatch.StartNew());
    }

    public void AddValue(string category, string valueName, double value)
    {
        values.Add(category + "/" + valueName + " " + value.ToString(CultureInfo.InvariantCulture));
    }

    private void AddScope(string scope, double milliseconds)
    {
        scopeMilliseconds.TryGetValue(scope, out double total);
        scopeMilliseconds[scope] = total + milliseconds;
    }

    private sealed class Scope : IDisposable
    {
        private readonly PerfTimer owner;
        private readonly string scope;
        private readonly Stopwatch watch;

        public Scope(PerfTimer owner, string scope, Stopwatch watch)
        {
            this.owner = owner;
            this.scope = scope;
            this.watch = watch;
        }

        public void Dispose()
        {
            watch.Stop();
            owner.AddScope(scope, watch.Elapsed.TotalMilliseconds);
        }
    }
}
