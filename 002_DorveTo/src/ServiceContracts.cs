/*
 * Declares the service contracts the application layer depends on: state is exposed as IObservable
 * streams, long-running commands return Task, and settings come as getter and setter pairs.
 * Several contracts hand out a value that is then passed back into other members of the same
 * contract, as with the project entry in IBooStream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Proxy;
using DorveTo.Core.Common.Domain.SelectionInfo;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Domain.ViewportMode;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.GUI.Service.Contract.Selection;
using DorveTo.Engine.Feature.Contract.Feature.Measure;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal interface IBindingHandler
{
    /// <summary>
    /// Works on plain objects, so callers must know which target and value types the implementation
    /// accepts.
    /// </summary>
    void Bind(object target, object value);

    object Resolve(object key);
}

internal interface IValueSource
{
    /// <summary>
    /// Returns three separate integers; the contract does not relate count, capacity and limit to
    /// one another.
    /// </summary>
    int GetCount();

    int GetCapacity();

    int GetLimit();
}

internal interface IActivatable3
{
    bool IsActive();

    void Activate();
}

internal interface IInitializable
{
    bool IsAvailable();

    void Initialize();
}

internal interface ICultureSource
{
    IObservable<CultureInfo> ObserveCulture();
}

internal interface IAsyncCommands
{
    Task OpenAsync();

    Task SaveAsync();

    Task ExportAsync();

    Task ImportAsync();

    Task CloseAsync();
}

/// <summary>
/// Exposes the same connections both as observable streams and as one-off getters, plus a manual
/// Refresh.
/// </summary>
internal interface IDropboxConnectionService
{
    IObservable<ConnectedDropboxConnectionsPair> ObserveConnectionPairs();

    IObservable<DropboxConnection> ObserveConnections();

    IObservable<DropboxConnection> ObserveActiveConnections();

    DropboxConnection GetPrimaryConnection();

    DropboxConnection GetSecondaryConnection();

    ConnectedDropboxConnectionsPair GetConnectedPair();

    void Refresh();
}

internal interface IAccessService
{
    Task SetTimeout(int timeout);

    /// <summary>
    /// Both checks complete with a bool, so the caller must await the result before acting on it.
    /// </summary>
    Task<bool> CheckKey(string key);

    Task<bool> CheckAccess(int featureId, string key);

    Task DismissNotification(int notificationId);
}

/// <summary>
/// Each proxy setting has a matching getter and setter, with the port as an int and the other
/// values as strings.
/// </summary>
internal interface IProxySettings
{
    ProxyServerOption GetProxyOption();

    void SetProxyOption(ProxyServerOption option);

    string GetProxyHost();

    void SetProxyHost(string host);

    int GetProxyPort();

    void SetProxyPort(int port);

    string GetProxyUser();

    void SetProxyUser(string user);

    string GetProxyPassword();

    void SetProxyPassword(string password);
}

internal interface IViewEyeProvider
{
    IEnvironmentInfo GetViewEye();
}

internal interface IAsyncInitializer2
{
    Task InitializeAsync();
}

internal interface IEditTinModeService
{
    Task SetEditMode2(EditTinMode mode);

    IObservable<EditTinMode> ObserveEditMode();
}

internal interface IBooleanObservable
{
    IObservable<bool> ObserveEnabled();
}

internal interface ITextFileService
{
    /// <summary>
    /// The code page picks the text encoding by number, while ReadEncodedTextAsync takes an
    /// encoding name instead.
    /// </summary>
    Task<string> ReadTextAsync(string path, int codePage, string title, string filter);

    Task<string[]> ReadLinesAsync(string path, int codePage, string title, string filter);

    Task<string> ReadEncodedTextAsync(string path, string encodingName);
}

/// <summary>
/// The overloads build an image from a size alone, a stream, a path, a stream plus size, or a
/// two-dimensional color matrix.
/// </summary>
internal interface IImageLoader
{
    Bitmap2 Load(int width, int height);

    Bitmap2 Load(Stream stream);

    Bitmap2 Load(string path);

    Bitmap2 Load(Stream stream, int width, int height);

    Bitmap2 Load(Color[,] pixels);

    void SaveImage(string sourcePath, string targetPath, int quality);
}

/// <summary>
/// Receives all rows at once, each row as a dictionary keyed by string.
/// </summary>
internal delegate void RowsCallback(List<Dictionary<string, string>> rows);

internal interface IColorMatrixSink
{
    void SetColorMatrix(Color[,] matrix);

    void SetColorMatrixPath(string path);
}

internal interface IStatusStreams2
{
    IObservable<bool> ObserveLoading();

    IObservable<bool> ObserveSaving();

    IObservable<bool> ObserveCanceled();

    IObservable<bool> ObserveErrors();
}

internal interface IColorMatrixProvider
{
    Task<Color[,]> GetColorMatrixAsync();
}

/// <summary>
/// The only public contract in this file; all of its lookups are read-only dictionaries keyed by
/// string.
/// </summary>
public interface IMetadataProvider3
{
    string Name { get; }

    IReadOnlyDictionary<string, bool> GetFlags();

    IReadOnlyDictionary<string, long> GetCounters();

    IReadOnlyDictionary<string, int> GetLimits();

    IReadOnlyDictionary<string, string> GetLabels();

    string GetKind();
}

/// <summary>
/// Disposable, so whoever creates a counter is responsible for disposing it.
/// </summary>
internal interface IBatchCounter : IDisposable
{
    int GetAddedCount();

    int GetRemovedCount();

    void AddItems(ColorStateNotifier notifier);

    void RemoveItems(ColorStateNotifier notifier);

    int GetTotalCount();

    int GetPendingCount();

    int GetFailedCount();

    int GetSkippedCount();

    int GetRetryCount();
}

internal interface IAsyncSession
{
    Task BeginAsync();

    Task EndAsync();

    Task RestartAsync();

    Task FlushAsync();
}

internal interface IBrowserInfo
{
    string GetDescription();
}

internal interface IViewportService
{
    ViewportMode GetViewportMode();

    IObservable<ViewportMode> ViewportModeChanges();

    void SetViewportMode(ViewportMode mode);

    Vector2D? GetPendingViewport();
}

internal interface IStateFlags
{
    bool IsEnabled();

    /// <summary>
    /// Uses the Try pattern: the bool result and the two out values come back together.
    /// </summary>
    bool TryReadStatus(out string status, out bool isError);

    bool SetActive(bool active);

    bool IsVisible();

    bool IsLoaded();

    bool IsBusy();

    bool IsValid();

    bool HasKey(string key);

    bool IsDirty();
}

internal interface ITreeNode
{
    IPropertyProvider SelectedItem { get; }

    IReadOnlyCollection<IFlagProvider2> GetItems();

    /// <summary>
    /// MergeWith returns a node rather than changing either input in place, so callers must use the
    /// returned node.
    /// </summary>
    bool ContainsNode(ITreeNode node);

    ITreeNode MergeWith(ITreeNode node);
}

internal interface ISelectionEditor
{
    void SetPageIndex(int index);

    void SetSelectedIndex(int index);

    /// <summary>
    /// Items are added as ItemEntry but removed as GridLayout, so the add and remove signatures
    /// take different types.
    /// </summary>
    void AddItem(ItemEntry item);

    /// <summary>
    /// Each entry pairs a rectangle with an integer weight.
    /// </summary>
    void AddWeightedItems(IReadOnlyList<Tuple<Rectangle2, int>> items);

    void RemoveItem(GridLayout item);

    void RemoveWeightedItems(IReadOnlyList<Tuple<Rectangle2, int>> items);

    void ClearItems();
}

internal interface ICurveAdjuster
{
    double ApplyCurve(double value);
}

/// <summary>
/// SetValue is overloaded for string, int and long values, and counters have their own setter.
/// </summary>
internal interface IKeyValueStore
{
    LookupCache GetBackingStore();

    void SetValue(string key, string value);

    void SetValue(string key, int value);

    void SetValue(string key, long value);

    void SetCounter(string key, int value);
}

internal interface IBooStream
{
    IObservable<ObservableBoolean> BooChanges();

    IObservable<ObservableBoolean> BooUpdates();

    void RegisterSession(ElementInfo element, ReportHeader header, Guid? sessionId);

    Task SaveAsync();

    void CreateSession(Guid? sessionId, string name, int index, int? parentIndex, bool isActive);

    void RenameSession(Guid sessionId, string name);

    /// <summary>
    /// Returns the entry that SetProjectValue and CloseProject take, so a project must be opened
    /// before it can be written to or closed.
    /// </summary>
    EntryBase OpenProject(string path, string name, ApplicationInfo application, DateTime timestamp, IEnumerable<IReportEntry> entries, bool readOnly);

    void SetProjectValue<T>(EntryBase entry, string key, T value);

    void CloseProject(EntryBase entry);
}

internal delegate int CountProvider();

internal interface IAsyncWorkflow : IInputController
{
    Task OpenAsync();

    Task CloseAsync();

    Task ExportAsync();

    Task ImportAsync();

    Task RefreshAsync();

    /// <summary>
    /// The modifier-key handlers receive the new held state as a bool, not as a toggle.
    /// </summary>
    Task CtrlHeldChangedAsync(bool isCtrlHeld);

    Task ShiftHeldChangedAsync(bool isShiftHeld);

    Task StartAsync();

    Task StopAsync();

    Task PauseAsync();

    Task ResumeAsync();

    Task ConnectAsync();

    Task DisconnectAsync();

    Task UploadAsync();

    Task DownloadAsync();

    Task ValidateAsync();

    Task ResetAsync();

    Task CommitAsync();

    Task RollbackAsync();

    Task CancelAsync();
}

internal interface IRefreshable4
{
    void Refresh();
}

internal interface IVersionComparer
{
    /// <summary>
    /// Takes the separator explicitly, so the caller decides how the version strings are split.
    /// </summary>
    int CompareVersions(string first, string second, string separator);
}

internal interface ITemplateProvider
{
    IWorkflowStep GetTemplate();
}

/// <summary>
/// Reads the styling settings as one object but changes them one property at a time, each change as
/// its own asynchronous call.
/// </summary>
internal interface IMeasurementStyleService
{
    Task<MeasurementStylingSettings> GetMeasurementStyle();

    Task SetLineColor(Color color);

    Task SetValueColor(Color color);

    Task SetTextSize(TextSize size);

    Task SetSlopeStyle(SlopeMeasurementStyle style);
}

internal interface ISelectionSink
{
    void SetSelection(SelectionInfo selection);

    void SetDisplayInfo(ItemDisplayInfo displayInfo);
}
