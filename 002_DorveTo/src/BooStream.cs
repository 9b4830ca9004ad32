// Stand-in for the usage-analytics client (IBooStream, as TypeRegistration registers it): the
// service it reports to is not part of this source, and no run reaches a host outside this
// machine. It keeps the sessions it is told of, and writes each usage event, when it is closed,
// to the trace listeners, so that what would have been sent can still be seen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class BooStream : IBooStream
{
    private readonly object gate = new object();

    private readonly Dictionary<Guid, string> sessionNames = new Dictionary<Guid, string>();

    private readonly Subject<ObservableBoolean> sessionStarts = new Subject<ObservableBoolean>();

    private readonly Subject<ObservableBoolean> sessionRenames = new Subject<ObservableBoolean>();

    private Guid? currentSession;

    /// <summary>
    /// Tells each session that starts.
    /// </summary>
    public IObservable<ObservableBoolean> BooChanges() => sessionStarts;

    /// <summary>
    /// Tells each session that is renamed.
    /// </summary>
    public IObservable<ObservableBoolean> BooUpdates() => sessionRenames;

    public void RegisterSession(ElementInfo element, ReportHeader header, Guid? sessionId)
    {
        lock (gate)
        {
            currentSession = sessionId;
        }
        sessionStarts.OnNext(true);
    }

    public Task SaveAsync()
    {
        Trace.Flush();
        return Task.CompletedTask;
    }

    public void CreateSession(Guid? sessionId, string name, int index, int? parentIndex, bool isActive)
    {
        lock (gate)
        {
            currentSession = sessionId;
            if (sessionId.HasValue)
            {
                sessionNames[sessionId.Value] = name;
            }
        }
        sessionStarts.OnNext(true);
    }

    public void RenameSession(Guid sessionId, string name)
    {
        lock (gate)
        {
            sessionNames[sessionId] = name;
        }
        sessionRenames.OnNext(true);
    }

    public EntryBase OpenProject(string path, string name, ApplicationInfo application, DateTime timestamp, IEnumerable<IReportEntry> entries, bool readOnly)
    {
        return new CatalogEntry(path, name, application, timestamp, entries);
    }

    public void SetProjectValue<T>(EntryBase entry, string key, T value)
    {
        var figure = new MetricEntry<T> { Name = key };
        figure.SetValue(value);
        ((CatalogEntry)entry).AddItem(figure);
    }

    public void CloseProject(EntryBase entry)
    {
        var usageEvent = (CatalogEntry)entry;
        string session;
        lock (gate)
        {
            session = currentSession.HasValue && sessionNames.TryGetValue(currentSession.Value, out var sessionName) ? sessionName : null;
        }
        Trace.WriteLine($"{usageEvent.GetCreatedAt():o} {usageEvent.Name} {usageEvent.Description} session={session} figures={usageEvent.GetItems().Count()}", "Usage");
    }
}
