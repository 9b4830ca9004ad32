/*
 * Shell context named by a new formatted Guid for each instance, with no navigator and an empty
 * tag list. Its payload handler writes each payload as one single-line JSON object to the Trace
 * listeners. Flags, limits, counters and labels are merged in that order, so a key repeated in a
 * later group overwrites the earlier value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

public sealed class TelemetrySink : IShellContext
{
    private readonly string title;

    public TelemetrySink()
    {
        this.title = GuidFactory.Format(Guid.NewGuid());
    }

    public Authority GetNavigator() => default;

    public string GetTitle() => this.title;

    public Action<IMetadataProvider3> GetPayloadHandler() => TraceProperties;

    /// <summary>
    /// A new empty list is returned on each call.
    /// </summary>
    public IEnumerable<string> GetTags() => new List<string>();

    private static void TraceProperties(IMetadataProvider3 payload)
    {
        var encoded = new Newtonsoft.Json.Linq.JObject();
        foreach (var kvp in payload.GetFlags())
        {
            encoded[kvp.Key] = (Newtonsoft.Json.Linq.JToken)kvp.Value;
        }

        foreach (var kvp in payload.GetLimits())
        {
            encoded[kvp.Key] = (Newtonsoft.Json.Linq.JToken)kvp.Value;
        }

        foreach (var kvp in payload.GetCounters())
        {
            encoded[kvp.Key] = (Newtonsoft.Json.Linq.JToken)kvp.Value;
        }

        foreach (var kvp in payload.GetLabels())
        {
            encoded[kvp.Key] = (Newtonsoft.Json.Linq.JToken)kvp.Value;
        }

        Trace.TraceInformation(Newtonsoft.Json.JsonConvert.SerializeObject(encoded, Newtonsoft.Json.Formatting.None));
        // Flushes so the entry reaches the listeners immediately rather than staying buffered.
        Trace.Flush();
    }
}
