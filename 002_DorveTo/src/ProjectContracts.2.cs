/*
 * Declares the contracts around a project. They cover importing and saving measurement points, a
 * disposable session that writes and walks elevation samples, and report building. They also cover
 * per-item-type naming settings, the project command set, repository lookups, observable storage
 * state, async flushing and named XML resources. Each interface fixes the signatures that
 * implementers and callers share.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ProjectItemType = DorveTo.Core.Common.Domain.Project.ProjectItemType;
using NamingInfo = DorveTo.Core.Common.Domain.NamingInfo.NamingInfo;
using ProjectStorageInfo = DorveTo.Core.Common.Domain.Storage.ProjectStorageInfo;
using AppVersion = DorveTo.Core.Common.Domain.ProductVersion.AppVersion;
using UnitSet = DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet;

internal interface IPointImporter
{
    /// <summary>
    /// Each point arrives as a tuple of a string, an optional int and a Vector32; the progress
    /// callback returns Task, so reporting can be awaited.
    /// </summary>
    Task<List<MeasurementRecord>> ImportPointsAsync(IReadOnlyList<Tuple<string, int?, Vector32>> points, IMeasurementSource source, Func<double, Task> progress);

    Task SavePoints(IReadOnlyList<MeasurementRecord> records, bool overwrite);
}

/// <summary>
/// The session also inherits IDisposable, so whoever obtains it owns its lifetime.
/// </summary>
internal interface IProjectSession : IElevationGrid, IPropertyBag, IDisposable
{
    /// <summary>
    /// values is a rectangular two-dimensional array, so every row has the same length.
    /// </summary>
    void WriteBlock(int column, int row, int width, int height, float[,] values);

    void Flush();

    void ForEachSample(int step, Func<double, bool> visitor);

    void Reset();
}

internal interface IReportBuilder
{
    /// <summary>
    /// Several string parameters sit next to each other, and so do four bool parameters, so
    /// swapping two of them still compiles; named arguments at the call site guard against that.
    /// </summary>
    string BuildReport(string title, string subtitle, string projectName, string author, string date, string coordinateSystem, string verticalSystem, bool showGrid, bool showLegend, bool showScale, bool showNorthArrow, string imagePath, double scale, UnitSet? unitSet, string footer, IReadOnlyList<ShapeLabel> labels);
}

internal interface IProjectNamingSettings
{
    IObservable<bool> ObserveDirty();

    void SetItemPrefix(ProjectItemType type, string prefix);

    void SetItemIndex(ProjectItemType type, int index);

    void SetItemEnabled(ProjectItemType type, bool enabled);

    NamingInfo GetNamingInfo(ProjectItemType type);

    /// <summary>
    /// Returns a mutable Dictionary keyed by item type rather than a read-only view.
    /// </summary>
    Dictionary<ProjectItemType, NamingInfo> GetAllNamingInfo();
}

/// <summary>
/// Every command is asynchronous, including the two that report whether Ctrl or Shift is held.
/// </summary>
internal interface ITaskCommandSet
{
    Task OpenProject();

    Task CloseProject();

    Task Pause();

    Task Resume();

    Task ExportProject();

    Task CtrlHeldChanged(bool isCtrlHeld);

    Task ShiftHeldChanged(bool isShiftHeld);

    Task Close();

    Task EndSurvey();

    Task RefreshProject();

    Task Save();

    Task Reset();

    Task Initialize();

    Task Shutdown();

    Task Validate();

    Task Refresh();

    Task Sync();

    Task Update();

    Task ArchiveProject();

    Task DiscardChanges();
}

internal interface IProjectRepository
{
    RenderSession GetRepository();

    IProjectService2 GetStore();

    Task<CacheEntry2> GetCacheAsync();

    Task<Tuple<CacheEntry2, ProductLicense, RequestDescriptor>> LoadProjectDetailsAsync(AuthResult2 auth);

    Task<ProductLicense> SaveProjectAsync(ResourceLocator locator);

    Task<LayerRecord> GetRecentItemsAsync();

    Task<LayerRecord> FindItemAsync(string name);

    /// <summary>
    /// The nullable result carries three outcomes: true, false and null.
    /// </summary>
    Task<bool?> CheckExistsAsync(string name);

    Task<IEnumerable<IEntityInfo>> GetTemplatesAsync();

    Task<IDictionary<string, EntryInfo>> GetSettingsAsync(string key);
}

/// <summary>
/// Title, dirty state, location and storage info can be both observed and read synchronously.
/// Read-only state can only be observed, while open state, file name and display name can only be
/// read.
/// </summary>
internal interface IProjectStorageState
{
    IObservable<string> ObserveTitle();

    IObservable<bool> ObserveIsDirty();

    IObservable<bool> ObserveIsReadOnly();

    IObservable<string> ObserveLocation();

    IObservable<ProjectStorageInfo> ObserveStorageInfo();

    bool IsOpen();

    bool IsDirty();

    string GetTitle();

    string GetLocation();

    string GetFileName();

    string GetDisplayName();

    ProjectStorageInfo GetStorageInfo();
}

internal interface IFlushable3
{
    Task FlushAsync();
}

internal interface INamedResource : IXmlNode
{
    string GetName2();

    string GetPath();

    void SetName(string name);

    string GetDescription();

    void SetDescription(string description);
}
