/*
 * Streams project id and name pairs and the active project id, and renames or flags projects
 * asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IProjectService
{
    IObservable<IReadOnlyList<Tuple<Guid, string>>> ProjectNamesStream();
    IObservable<Guid> ActiveProjectChanges();
    Task RenameProject(Guid projectId, string name);
    Task SetProjectFlag(Guid projectId, bool value);
}
