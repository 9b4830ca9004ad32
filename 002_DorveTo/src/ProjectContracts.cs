/*
 * Declares project-side contracts: profile export, project browsing and selection, lists of local
 * and Dropbox projects, item counts, item-to-id mapping, loading and saving of settings and
 * entries, activity and edit-mode state, and an abstract report sink. Much of the state is exposed
 * as IObservable streams next to synchronous getters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Storable.Tcpx;

internal interface IExportService
{
    IObservable<bool> ObserveExportable();
    Task ExportProfileAsync(ProfileExportFormat format);
}

internal interface IProjectBrowser
{
    IObservable<ObservableBoolean> ObserveRecentProjects();
    IObservable<IReadOnlyCollection<string>> ObserveProjectNames();
    IObservable<ObservableBoolean> ObserveOpenState();
    /// <summary>
    /// SelectProject takes a nullable Guid, so null is a valid argument.
    /// </summary>
    void SelectProject(Guid? projectId);
    bool TryResolvePath(string name, out string path);
    void RenameProject(string oldName, string newName);
    Task RefreshAsync();
}

internal interface IProjectSource
{
    IObservable<IReadOnlyList<ProjectInfo>> ObserveProjects();
    IObservable<OpenableDropboxProjectsDto> ObserveOpenableDropboxProjects();
}

/// <summary>
/// Each CountBy method returns a dictionary that maps items to an int, and each comes in a plain
/// form and an Alt form with the same signature.
/// </summary>
internal interface IStatisticsProvider
{
    int GetTotalCount();
    int GetDistinctCount();
    int GetMissingCount();
    IDictionary<IAttachable2, int> CountByIvm(IEnumerable<IAttachable2> items);
    IDictionary<IColorLayer, int> CountByGry(IEnumerable<IColorLayer> items);
    IDictionary<ICompositeItem, int> CountByEyr(IEnumerable<ICompositeItem> items);
    IDictionary<IAttachable2, int> CountByIvmAlt(IEnumerable<IAttachable2> items);
    IDictionary<IColorLayer, int> CountByGryAlt(IEnumerable<IColorLayer> items);
    IDictionary<ICompositeItem, int> CountByEyrAlt(IEnumerable<ICompositeItem> items);
}

internal interface IIdConverter
{
    /// <summary>
    /// ToIds and FromIds take and return IEnumerable, which may be lazy, so callers that enumerate
    /// a result twice may repeat the work.
    /// </summary>
    int ToId(IPropertyProvider item);
    IPropertyProvider FromId(int id);
    IEnumerable<int> ToIds(IEnumerable<IPropertyProvider> items);
    IEnumerable<IPropertyProvider> FromIds(IEnumerable<int> ids);
}

internal interface ISettingsStore
{
    int GetVersion();
    int GetCount();
    TcpxStorable LoadStorable();
    void SaveStorable(TcpxStorable storable, string path);
    ConfigSnapshot LoadEntry(string path);
    SurveyProject CreateEntry(string name, SurveyProfile profile);
    void SaveEntry(SurveyProject project, string path);
    ConfigSnapshot ReadEntry(string path);
}

internal interface IActivityState
{
    bool IsActive();
    IObservable<bool> ObserveActive();
}

/// <summary>
/// The edit mode can be read directly with GetEditMode or followed over time with ObserveEditMode.
/// </summary>
internal interface IEditModeStore
{
    IObservable<EditTinMode> ObserveEditMode();
    EditTinMode GetEditMode();
    void SetEditMode(EditTinMode mode);
}

internal abstract class ReportSink
{
    public abstract void Report(ProjectData data);
    public abstract void ReportEntry(SurveyProject project);
}
