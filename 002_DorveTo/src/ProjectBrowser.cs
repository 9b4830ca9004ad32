using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// The settings that go with the selected user's projects (SyncedValueStore's project store): one
/// file per setting, named after it, in a folder of that user's own under the data path. Selecting
/// a user reads the folder and tells that all settings changed; refreshing reads it again and tells
/// the names of the settings whose files changed.
/// </summary>
internal sealed class ProjectBrowser : IProjectBrowser
{
    private readonly object gate = new object();

    private readonly Subject<ObservableBoolean> selectionChanges = new Subject<ObservableBoolean>();

    private readonly Subject<IReadOnlyCollection<string>> changedNames = new Subject<IReadOnlyCollection<string>>();

    private readonly BehaviorSubject<ObservableBoolean> isOpen = new BehaviorSubject<ObservableBoolean>(false);

    private Dictionary<string, string> settings = new Dictionary<string, string>();

    private string folder;

    public IObservable<ObservableBoolean> ObserveRecentProjects() => selectionChanges;

    public IObservable<IReadOnlyCollection<string>> ObserveProjectNames() => changedNames;

    public IObservable<ObservableBoolean> ObserveOpenState() => isOpen;

    public void SelectProject(Guid? projectId)
    {
        lock (gate)
        {
            folder = projectId.HasValue ? Path.Combine(AppPaths.GetDataPath(), "settings", projectId.Value.ToString("N")) : null;
            settings = ReadFolder(folder);
        }
        isOpen.OnNext(projectId.HasValue);
        selectionChanges.OnNext(true);
    }

    public bool TryResolvePath(string name, out string path)
    {
        lock (gate)
        {
            return settings.TryGetValue(name, out path);
        }
    }

    /// <summary>
    /// Stores the value under the setting's name; with no user selected it is kept until the next
    /// selection only.
    /// </summary>
    public void RenameProject(string oldName, string newName)
    {
        lock (gate)
        {
            settings[oldName] = newName;
            if (folder != null)
            {
                File.WriteAllText(Path.Combine(PathHelper.EnsureFolder(folder), oldName), newName);
            }
        }
    }

    public Task RefreshAsync()
    {
        List<string> changed;
        lock (gate)
        {
            if (folder == null)
            {
                return Task.CompletedTask;
            }
            Dictionary<string, string> read = ReadFolder(folder);
            changed = read.Keys.Union(settings.Keys)
                .Where(name => !read.TryGetValue(name, out var now) || !settings.TryGetValue(name, out var before) || now != before)
                .ToList();
            settings = read;
        }
        if (changed.Count > 0)
        {
            changedNames.OnNext(changed);
        }
        return Task.CompletedTask;
    }

    private static Dictionary<string, string> ReadFolder(string folder)
    {
        if (folder == null || !Directory.Exists(folder))
        {
            return new Dictionary<string, string>();
        }
        return Directory.GetFiles(folder).ToDictionary(Path.GetFileName, File.ReadAllText);
    }
}
