/*
 * Publishes string log messages through an EventSource, with one method for each severity from
 * verbose to error, and each method writes its own fixed event id.
 */
using System.Diagnostics.Tracing;

[EventSource(Name = "Microsoft.Identity.Client")]
internal sealed class IdentityEventSource : EventSource
{
    /// <summary>
    /// The id in each Event attribute must equal the id passed to WriteEvent in that method,
    /// because EventSource pairs them to describe the event.
    /// </summary>
    [Event(1, Level = EventLevel.Verbose)]
    internal void LogVerbose(string eventMessage)
    {
        WriteEvent(1, eventMessage);
    }

    [Event(2, Level = EventLevel.Informational)]
    internal void LogInformation(string eventMessage)
    {
        WriteEvent(2, eventMessage);
    }

    [Event(3, Level = EventLevel.Warning)]
    internal void LogWarning(string eventMessage)
    {
        WriteEvent(3, eventMessage);
    }

    [Event(4, Level = EventLevel.Error)]
    internal void LogError(string eventMessage)
    {
        WriteEvent(4, eventMessage);
    }
}
