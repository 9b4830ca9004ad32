/*
 * Coordinates opening, saving, closing and crash recovery of the single active project held in
 * _openProjectSlot, serving three interfaces from one shared state. Opening runs OpenProject, then
 * ValidateAndOpenProject (same-file, extension and existence checks), then
 * HandleRecoveryAndOpenProject (before-close checks, state reset, recovery offer), then
 * OpenAndInitializeProject and LoadProject; afterwards the recent-projects list is updated
 * according to the storage type. Saving runs through SaveActiveProject or SaveProjectToStorage
 * into SaveProject, which writes the current document through _projectFile and retries once.
 * Recovery points are copies of the current document written into a per-product folder and indexed
 * in a JSON info file, which the open path later consults to offer the copy.
 */
using Newtonsoft.Json;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MessageBox;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Engine.Logic.Impl.Project;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// The Project Service.
/// </summary>
internal sealed partial class ProjectService : IProjectService5, Cache2, IRecoveryService
{
    #region Fields

    /// <summary>
    /// The Recovery Directory Name.
    /// </summary>
    private static readonly string RecoveryDirectoryName = StringResolver.ResolveString(-1973059532);

    /// <summary>
    /// The Recovery Directory Full Name.
    /// </summary>
    private static readonly Lazy<string> _productsRootDirectoryFullName = new Lazy<string>(() =>
    {
        // Despite its name this holds a full root path taken from AppPaths; the recovery folder
        // name is appended to it at the end of the lambda.
        string productDirectoryName;

        // The Lazy runs this switch once, on its first access. ProjectRecoveryInfoFileFullName
        // reads .Value in a static initializer, so the switch runs during type initialization, and
        // the throw for any other product would fail that initialization.
        switch (ProductInfoHelper.Product)
        {
            case Product.DorveTo:
                {
                    productDirectoryName = AppPaths.GetRootPath();

                    break;
                }

            case Product.TerrainCreator:
                {
                    productDirectoryName = AppPaths.GetSecondaryPath();

                    break;
                }

            default:
                {
                    throw new ArgumentOutOfRangeException();
                }
        }

        // This folder holds both the recovery copies and the recovery info file, and
        // RemoveProjectRecoveryRecord scans the same folder when it deletes unreferenced files.
        return Path.Combine(productDirectoryName, RecoveryDirectoryName);
    });

    /// <summary>
    /// The Project Recovery Info File Name.
    /// </summary>
    private static readonly string ProjectRecoveryInfoFileName = StringResolver.ResolveString(-1973059129);

    /// <summary>
    /// The Project Recovery Info File Full Name.
    /// </summary>
    private static readonly string ProjectRecoveryInfoFileFullName = Path.Combine(_productsRootDirectoryFullName.Value, ProjectRecoveryInfoFileName);

    /// <summary>
    /// The checks that run before the active project is closed.
    /// </summary>
    private readonly IList<Func<Task<bool>>> _beforeCloseChecks = new List<Func<Task<bool>>>();

    /// <summary>
    /// Indicates whether a project is being opened.
    /// </summary>
    private readonly OneShotFlag _isOpening = false;

    /// <summary>
    /// The Project Title.
    /// </summary>
    private readonly IObservable<string> _projectTitle;

    #endregion

    #region Services

    private readonly ITextService _textService;

    private readonly IDropboxService3 _dropboxFolders;

    /// <summary>
    /// Used to read the current document (GetValue), write it to a path (SetValue), probe a file
    /// (GetChild) and load a probed file (ProcessAsync).
    /// </summary>
    private readonly IPropertyNode _projectFile;

    private readonly IDropboxService _dropboxService;

    private readonly IDropboxConnectionService _dropboxConnectionService;

    private readonly IUserSession _userSession;

    private readonly IAccountProfile _accountProfile;

    private readonly IFileDialogService _dialogService;

    private readonly ITitleSetter _titleSetter;

    private readonly IProgressDialogService _progressDialogService;

    /// <summary>
    /// Started when the active project is released, initialized after a successful open, and
    /// stopped after a successful save or a clean open.
    /// </summary>
    private readonly IRenderLifecycle _renderLifecycle;

    private readonly IActivityState _activityState;

    private readonly IProjectStorageState _projectStorageState;

    /// <summary>
    /// Holds the active IOpenProject; a null selection means no project is open, and most methods
    /// check for that first.
    /// </summary>
    private readonly IEditableSlot _openProjectSlot;

    private readonly ISettingsStore _settingsStore;

    private readonly IProjectStorageQuery _storageQuery;

    /// <summary>
    /// The recent-projects list, updated after each open and each successful save-as according to
    /// the storage type.
    /// </summary>
    private readonly AccountEvents _recentProjects;

    /// <summary>
    /// Reset just before a new project is loaded, after the old one has been released.
    /// </summary>
    private readonly IResettable3 _resettable;

    private readonly IToastPresenter _toastPresenter;

    #endregion

    #region Properties

    /// <summary>
    /// The Observable Project Title.
    /// </summary>
    [Reactive]
    private IObservable<string> ObserveProjectTitle => _projectTitle;

    /// <summary>
    /// The Observable Active State.
    /// </summary>
    [Reactive]
    private IObservable<bool> ObserveLicensed => _activityState.ObserveActive();

    /// <summary>
    /// The Observable Read Only State.
    /// </summary>
    [Reactive]
    private IObservable<bool> ObserveHasUnsavedChanges => _projectStorageState.ObserveIsReadOnly();

    /// <summary>
    /// The Observable Project Location.
    /// </summary>
    [Reactive]
    private IObservable<string> ObserveProjectName => _projectStorageState.ObserveLocation();

    #endregion

    #region Construction

    /// <summary>
    /// Constructs an instance of the Project Service.
    /// </summary>
    public ProjectService(
        ITextService textService,
        IDropboxService3 dropboxFolders,
        IPropertyNode projectFile,
        IDropboxService dropboxService,
        IDropboxConnectionService dropboxConnectionService,
        IUserSession userSession,
        IAccountProfile accountProfile,
        IFileDialogService dialogService,
        ITitleSetter titleSetter,
        IProgressDialogService progressDialogService,
        IRenderLifecycle renderLifecycle,
        IActivityState activityState,
        IProjectStorageState projectStorageState,
        IEditableSlot openProjectSlot,
        ISettingsStore settingsStore,
        IProjectStorageQuery storageQuery,
        AccountEvents recentProjects,
        IResettable3 resettable,
        IToastPresenter toastPresenter)
    {
        _textService = textService;
        _dropboxFolders = dropboxFolders;
        _projectFile = projectFile;
        _dropboxService = dropboxService;
        _dropboxConnectionService = dropboxConnectionService;
        _userSession = userSession;
        _accountProfile = accountProfile;
        _dialogService = dialogService;
        _titleSetter = titleSetter;
        _progressDialogService = progressDialogService;
        _renderLifecycle = renderLifecycle;
        _activityState = activityState;
        _projectStorageState = projectStorageState;
        _openProjectSlot = openProjectSlot;
        _settingsStore = settingsStore;
        _storageQuery = storageQuery;
        _recentProjects = recentProjects;
        _resettable = resettable;
        _toastPresenter = toastPresenter;

        // Because AddBeforeCloseCheck inserts at index 0, checks registered later through
        // Cache2.RegisterBeforeCloseCheck run before this one, so the unsaved-changes prompt is
        // the last check to run.
        AddBeforeCloseCheck(ConfirmUnsavedChanges);

        // The storage state's title is mapped through FormatProjectTitle and repeats are dropped
        // after formatting. For example, two different full paths that both end in a.proj both
        // format to a.proj, so only the first one reaches listeners.
        _projectTitle = projectStorageState.ObserveTitle()
            .Select(FormatProjectTitle)
            .DistinctUntilChanged();
    }

    #endregion

    #region Recovery

    /// <summary>
    /// Writes an autosave copy of the active project and records it for recovery.
    /// </summary>
    /// <returns></returns>
    bool IRecoveryService.SaveRecoveryPoint()
    {
        try
        {
            // A recovery point is written only when a project is open and the activity state is
            // active; otherwise the method falls through and returns false without touching the
            // info file.
            if (_openProjectSlot.GetSelection() != null && _activityState.IsActive())
            {
                // The original path is captured so that FindRecoveryRecord can match this record
                // later, when the same file is opened again.
                var originalProjectFileFullName = _openProjectSlot.GetSelection().GetLocalFileFullName();
                var document = _projectFile.GetValue();
                // The name is based on the time to the second, so two recovery points made within
                // the same second share one path and the second write replaces the first.
                var projectRecoveryFileFullName = CreateProjectRecoveryFileFullName();

                // Only the recovery path is written here; the project's own file is left
                // untouched, so unsaved work survives a crash without overwriting the original.
                _projectFile.SetValue(document, projectRecoveryFileFullName);

                // A missing or unreadable info file yields null here, and the else branch then
                // starts a fresh record list.
                var projectRecoveryInfo = GetProjectRecoveryInfo();

                if (projectRecoveryInfo?.RecoveryRecords != null)
                {
                    // Older records for the same original path, compared with plain string
                    // equality, are dropped so that only the newest record for that path remains.
                    projectRecoveryInfo.RecoveryRecords.RemoveAll(item => item.OriginalProjectFileFullName == originalProjectFileFullName);
                }
                else
                {
                    projectRecoveryInfo = new ProjectRecoveryInfoStorable
                    {
                        RecoveryRecords = new List<ProjectRecoveryRecordStorable>(),
                    };
                }

                // The new record has neither AcceptedOn nor RejectedOn set, which is exactly what
                // FindRecoveryRecord looks for when the original is opened next time.
                projectRecoveryInfo.RecoveryRecords.Add(new ProjectRecoveryRecordStorable
                {
                    OriginalProjectFileFullName = originalProjectFileFullName,
                    RecoveryProjectFileFullName = projectRecoveryFileFullName,
                    RejectedOn = null,
                    SavedOn = DateTime.UtcNow,
                });

                // The whole info file is rewritten. An exception thrown here, or by the document
                // write above, is caught below and turns into a false result.
                SaveProjectRecoveryInfo(projectRecoveryInfo);

                return true;
            }
        }
        catch (Exception ex)
        {
            // The error is only logged; callers learn of the failure through the false return
            // value alone.
            ExceptionReporter.LogError(ex, false);
        }

        return false;
    }

    /// <summary>
    /// Builds an underscore followed by the UTC year and then two-digit month, day, hour, minute
    /// and second (a month of 3 becomes 03), placed inside the recovery folder.
    /// </summary>
    private static string CreateProjectRecoveryFileFullName()
    {
        var utcNow = DateTime.UtcNow;

        // The D2 format pads each part to two digits, so names from the same year sort in time
        // order as plain strings.
        var projectRecoveryFileName = $"_{utcNow.Year}{utcNow.Month:D2}{utcNow.Day:D2}{utcNow.Hour:D2}{utcNow.Minute:D2}{utcNow.Second:D2}";

        return Path.Combine(_productsRootDirectoryFullName.Value, projectRecoveryFileName);
    }

    /// <summary>
    /// TypeNameHandling.Auto must match the setting used by GetProjectRecoveryInfo, so that any
    /// type names written for polymorphic members can be read back.
    /// </summary>
    private static void SaveProjectRecoveryInfo(ProjectRecoveryInfoStorable projectRecoveryInfo)
    {
        var jsonSerializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
        };

        var json = JsonConvert.SerializeObject(projectRecoveryInfo, jsonSerializerSettings);

        // WriteAllText replaces the entire file on every call; records are never merged with
        // whatever is already on disk.
        File.WriteAllText(ProjectRecoveryInfoFileFullName, json);
    }

    /// <summary>
    /// Marks the Project Recovery Record as accepted or rejected and removes outdated recovery data.
    /// </summary>
    /// <param name="projectFileFullName"></param>
    /// <param name="accepted"></param>
    private void RemoveProjectRecoveryRecord(string projectFileFullName, bool accepted)
    {
        #region Remove Project Recovery Record

        // If the info file is missing or unreadable this is null and the marking step is skipped,
        // but the file cleanup below still runs and then treats every candidate file as
        // unreferenced.
        var projectRecoveryInfo = GetProjectRecoveryInfo();

        if (projectRecoveryInfo?.RecoveryRecords != null)
        {
            // A single timestamp serves both for marking and for the age test, so a record marked
            // in this call is never pruned in the same call.
            var dateTime = DateTime.UtcNow;

            // Only the first matching record is marked, and paths are compared with
            // PathHelper.PathEquals rather than plain equality.
            var projectRecoveryRecordStorable = projectRecoveryInfo.RecoveryRecords.FirstOrDefault(item => PathHelper.PathEquals(item.OriginalProjectFileFullName, projectFileFullName));

            if (projectRecoveryRecordStorable != null)
            {
                if (accepted)
                {
                    projectRecoveryRecordStorable.AcceptedOn = dateTime;
                }
                else
                {
                    projectRecoveryRecordStorable.RejectedOn = dateTime;
                }
            }

            // Since && binds tighter than ||, a record is removed when it was accepted more than
            // 90 days ago or rejected more than 90 days ago. A record rejected 91 days ago goes,
            // one accepted 30 days ago stays, and unanswered records stay regardless of age.
            projectRecoveryInfo.RecoveryRecords.RemoveAll(item => item.AcceptedOn != null && (dateTime - item.AcceptedOn.Value).TotalDays > 90 || item.RejectedOn != null && (dateTime - item.RejectedOn.Value).TotalDays > 90);

            // The info is saved even when no record matched, so the age pruning is still
            // persisted.
            SaveProjectRecoveryInfo(projectRecoveryInfo);
        }

        #endregion

        #region Remove Project Recovery Files

        try
        {
            // ToList takes a snapshot of the directory listing before any deletion, so deleting
            // files cannot disturb the enumeration.
            using (var localFileFullNameEnumerator = Directory.EnumerateFiles(_productsRootDirectoryFullName.Value).ToList().GetEnumerator())
            {
                while (localFileFullNameEnumerator.MoveNext())
                {
                    var localFileFullName = localFileFullNameEnumerator.Current;

                    // Only files whose names end with the resolved suffix, ignoring case, are
                    // considered for deletion.
                    if (localFileFullName.EndsWith(StringResolver.ResolveString(-1973050851), StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A candidate is deleted when there is no record list or when no remaining
                        // record names it as its recovery file, using exact case-sensitive Equals.
                        // As a result, a recovery file is removed in the same call that prunes its
                        // record.
                        if (projectRecoveryInfo?.RecoveryRecords == null || projectRecoveryInfo.RecoveryRecords.All(projectRecoveryRecordStorable => !projectRecoveryRecordStorable.RecoveryProjectFileFullName.Equals(localFileFullName)))
                        {
                            File.Delete(localFileFullName);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // A failure stops the cleanup at that file and is logged; files already deleted stay
            // deleted.
            ExceptionReporter.LogException(ex, false);
        }

        #endregion
    }

    /// <summary>
    /// Gets the Project Recovery Info.
    /// </summary>
    /// <returns></returns>
    private static ProjectRecoveryInfoStorable GetProjectRecoveryInfo()
    {
        // Returns null both when the file is absent and when reading or parsing fails, so callers
        // treat either case as having no recovery data.
        try
        {
            if (File.Exists(ProjectRecoveryInfoFileFullName))
            {
                var json = File.ReadAllText(ProjectRecoveryInfoFileFullName);

                var jsonSerializerSettings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                };

                var projectRecoveryInfo = JsonConvert.DeserializeObject<ProjectRecoveryInfoStorable>(json, jsonSerializerSettings);

                return projectRecoveryInfo;
            }
        }
        catch (Exception ex)
        {
            ExceptionReporter.LogException(ex, false);
        }

        return null;
    }

    /// <summary>
    /// Finds the recovery record of a project that has not been accepted or rejected yet.
    /// </summary>
    private static ProjectRecoveryRecordStorable FindRecoveryRecord(string projectFileFullName)
    {
        // A record qualifies only while it is unanswered. Once the user answers the recovery
        // prompt, RemoveProjectRecoveryRecord marks the record and it is no longer offered.
        return GetProjectRecoveryInfo()?.RecoveryRecords?.FirstOrDefault(item => item.AcceptedOn == null && item.RejectedOn == null && PathHelper.PathEquals(item.OriginalProjectFileFullName, projectFileFullName));
    }

    /// <summary>
    /// Formats the last write time of a file.
    /// </summary>
    internal static string FormatFileTimestamp(string fileFullName)
    {
        try
        {
            // GetLastWriteTime returns local time and does not throw for a missing file, so the
            // fallback text is produced only when an exception is thrown, for example for an
            // invalid path.
            var fileTime = File.GetLastWriteTime(fileFullName);

            // Produces a two-digit day and month, a four-digit year, an underscore and a 24-hour
            // time; the result is shown in the recovery prompt next to a label.
            var readableString = fileTime.ToString("dd.MM.yyyy_HH:mm:ss");

            return readableString;
        }
        catch (Exception)
        {
            var unknownString = "unknown";

            return unknownString;
        }
    }

    #endregion

    #region IProjectService5

    /// <summary>
    /// Each stream method hands out one of the [Reactive] properties declared above; this one
    /// returns the formatted, de-duplicated title stream.
    /// </summary>
    IObservable<string> IProjectService5.ProjectNameStream()
    {
        return ObserveProjectTitle;
    }

    /// <summary>
    /// Returns the activity state's active stream.
    /// </summary>
    IObservable<bool> IProjectService5.IsProjectDirtyStream()
    {
        return ObserveLicensed;
    }

    /// <summary>
    /// Returns the storage state's read-only stream.
    /// </summary>
    IObservable<bool> IProjectService5.CanSaveStream()
    {
        return ObserveHasUnsavedChanges;
    }

    /// <summary>
    /// Returns the storage state's location stream.
    /// </summary>
    IObservable<string> IProjectService5.StatusTextStream()
    {
        return ObserveProjectName;
    }

    /// <summary>
    /// Opens the project described by the storage info.
    /// </summary>
    [Async]
    Task<OpenResponse> IProjectService5.OpenFromStorage(ProjectStorageInfo projectStorageInfo)
    {
        // Uses the given storage info as it is, whereas the path-based overloads first resolve
        // storage info through _storageQuery.
        return OpenProject(projectStorageInfo);
    }

    /// <summary>
    /// Opens the project stored at the given path.
    /// </summary>
    [Async]
    Task<OpenResponse> IProjectService5.OpenFromPath(string localFileFullName)
    {
        // The resolved storage info carries the storage type, which OpenProject later uses to
        // choose how to update the recent-projects list.
        var projectStorageInfo = _storageQuery.GetStorageInfo(localFileFullName);

        return OpenProject(projectStorageInfo);
    }

    /// <summary>
    /// Saves the active project.
    /// </summary>
    [Async]
    Task<SaveResponse> IProjectService5.SaveActiveProjectAsync()
    {
        return SaveActiveProjectWithFeedback();
    }

    /// <summary>
    /// Saves the active project to the given path and updates the recent projects.
    /// </summary>
    [Async]
    async Task<SaveResponse> IProjectService5.SaveProjectAs(string localFileFullName)
    {
        var projectStorageInfo = _storageQuery.GetStorageInfo(localFileFullName);

        // SaveProjectToStorage already shows the error dialog or the success toast, so this method
        // only updates the recent-projects list.
        var saveResponse = await SaveProjectToStorage(projectStorageInfo);

        // The recent list changes only when the response carries neither warnings nor errors.
        if (!saveResponse.HasWarnings() && !saveResponse.HasErrors())
        {
            // Uses the same call per storage type as a successful open in OpenProject, so a
            // save-as and an open leave the recent list in the same state.
            switch (projectStorageInfo.ProjectStorageType)
            {
                case ProjectStorageType.Local:
                    {
                        _recentProjects.RegisterProject(projectStorageInfo.LocalFileFullName, ProductInfoHelper.Product);

                        break;
                    }

                case ProjectStorageType.DropboxTeam:
                    {
                        _recentProjects.PinProject(projectStorageInfo.StorageFileRelativeToRootName, ProductInfoHelper.Product);

                        break;
                    }

                case ProjectStorageType.DropboxPersonal:
                    {
                        _recentProjects.UnpinProject(projectStorageInfo.StorageFileRelativeToRootName, ProductInfoHelper.Product);

                        break;
                    }

                default:
                    {
                        // An unknown storage type throws after the file has already been written.
                        throw new ArgumentOutOfRangeException();
                    }
            }
        }

        return saveResponse;
    }

    [Async]
    Task<string> IProjectService5.SelectTeamFolderFileAsync()
    {
        // SelectFile combines the project filter with this initial folder and passes both to
        // _textService.Describe.
        return SelectFile(_dropboxFolders.GetTeamFolderName());
    }

    [Async]
    Task<string> IProjectService5.GetProjectTitle()
    {
        // Same as the team variant, but it starts in the personal Dropbox folder.
        return SelectFile(_dropboxFolders.GetPersonalFolderName());
    }

    [Async]
    async Task<DiagnosticInfo> IProjectService5.LoadRecentList()
    {
        var diagnosticInfo = new DiagnosticInfo();

        // The diagnostic message is whatever _textService.GetDefault returns.
        diagnosticInfo.SetMessage(await _textService.GetDefault());

        return diagnosticInfo;
    }

    [Async]
    async Task<FlaggedResponse> IProjectService5.LoadSettingsAsync()
    {
        // RunBeforeCloseChecks also closes the active project when no check cancels, so this call
        // closes the project as a side effect. The flag is true only when a check canceled.
        var isCloseCanceled = await RunBeforeCloseChecks();

        var response = new FlaggedResponse();

        response.SetFlag(isCloseCanceled);

        return response;
    }

    [Async]
    Task<string> IProjectService5.ReadProjectNotes()
    {
        // Starts the project file selection at the Dropbox root path.
        return SelectFile(_dropboxFolders.GetDropboxRootPath());
    }

    [Async]
    Task<string> IProjectService5.ReadProjectDescription()
    {
        var localFileDialogFilter = CreateLocalFileDialogFilter();

        // Starts in the user's Personal folder, using the combined filter for project and recovery
        // files.
        var initialFolderFullName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        return _textService.Describe(localFileDialogFilter, 1, initialFolderFullName);
    }

    [Async]
    Task<string> IProjectService5.ReadProjectAuthor()
    {
        var filterExt = $"*{ProductSettings.ProductKeyword()}";
        // Builds a single filter entry for project files only; unlike CreateLocalFileDialogFilter
        // it has no recovery entry.
        var filterValue = ProductSettings.ProjectFilterPrefix() + StringResolver.ResolveString(-1973307195) + filterExt;

        var fileName = _projectStorageState.GetFileName();

        return _textService.Translate(filterValue, 1, fileName);
    }

    /// <summary>
    /// Lists the visible sub folders of a folder, leaving out the Dropbox roots.
    /// </summary>
    ValidationDetails IProjectService5.CreateProject(string initialFolderFullName)
    {
        // The folder paths are stored through SetWarnings; a listing failure instead adds the
        // exception through ValidationResult.AddWarning.
        var validationDetails = new ValidationDetails();

        try
        {
            // Keeps only direct child folders that are not hidden, are not named the resolved name
            // (ignoring case) and are not one of the Dropbox roots.
            var folderFullNameList = new DirectoryInfo(initialFolderFullName).GetDirectories("*", SearchOption.TopDirectoryOnly)
                .Where(directoryInfo => (directoryInfo.Attributes & FileAttributes.Hidden) == 0)
                .Where(directoryInfo => !directoryInfo.Name.Equals(StringResolver.ResolveString(-1973045080), StringComparison.OrdinalIgnoreCase))
                .Where(directoryInfo =>
                {
                    // A folder equal to the primary Dropbox root is excluded. Without a primary
                    // connection the check falls through to the secondary root.
                    if (_dropboxConnectionService.GetPrimaryConnection() != null &&
                        directoryInfo.FullName.Equals(_dropboxConnectionService.GetPrimaryConnection().DropboxRootDirectoryFullName, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }

                    // With no secondary connection, any folder that passed the primary check is
                    // kept.
                    if (_dropboxConnectionService.GetSecondaryConnection() != null)
                    {
                        return !directoryInfo.FullName.Equals(_dropboxConnectionService.GetSecondaryConnection().DropboxRootDirectoryFullName, StringComparison.OrdinalIgnoreCase);
                    }

                    return true;
                })
                .Select(directoryInfo => directoryInfo.FullName)
                .ToList();

            validationDetails.SetWarnings(folderFullNameList);
        }
        catch (Exception ex)
        {
            validationDetails.ValidationResult.AddWarning(ex);
        }

        return validationDetails;
    }

    ValidationDetails IProjectService5.CreateProjectFromTemplate(string initialFolderFullName)
    {
        // Uses the running product to decide which project file extensions are listed.
        return GetRootProjectFolderFullNameForLocalProjects(initialFolderFullName, ProductInfoHelper.Product);
    }

    ValidationDetails IProjectService5.CreateProjectFromTemplate(string initialFolderFullName, Product product)
    {
        return GetRootProjectFolderFullNameForLocalProjects(initialFolderFullName, product);
    }

    [Async]
    Task IProjectService5.ResetProjectAsync()
    {
        // Only the recent-projects list is cleared, and the method returns a completed task
        // because nothing is awaited.
        _recentProjects.ClearRecent();

        return Task.CompletedTask;
    }

    #endregion

    #region Cache2

    Task<OpenResponse> Cache2.OpenProjectAsync(string localFileFullName)
    {
        // Behaves the same as IProjectService5.OpenFromPath.
        var projectStorageInfo = _storageQuery.GetStorageInfo(localFileFullName);

        return OpenProject(projectStorageInfo);
    }

    Task<bool> Cache2.CanCloseAsync()
    {
        // Returns true when a check canceled the close; otherwise the active project has already
        // been closed when the task completes.
        return RunBeforeCloseChecks();
    }

    void Cache2.RegisterBeforeCloseCheck(Func<Task<bool>> beforeCloseCheck)
    {
        // Checks added later run earlier, because AddBeforeCloseCheck inserts at the front.
        AddBeforeCloseCheck(beforeCloseCheck);
    }

    Task<SaveResponse> Cache2.SaveCurrentProjectAsync()
    {
        return SaveActiveProjectWithFeedback();
    }

    /// <summary>
    /// Saves the given document as a project at the given storage.
    /// </summary>
    /// <returns></returns>
    SaveResponse Cache2.SaveProjectWithValidation(ProjectStorageInfo projectStorageInfo, object document)
    {
        var saveResponse = new SaveResponse();

        // A temporary open project is built for the target storage and disposed once the write is
        // done; the active project slot is never changed.
        using (var openProject = RetrieveProjectMemento(projectStorageInfo))
        {
            // Errors come back only inside the response, with no dialog or toast, unlike
            // SaveProjectToStorage.
            var validationMessage = SaveProject(openProject, document);

            if (validationMessage != null)
            {
                saveResponse.ValidationResult.Add(validationMessage);
            }
        }

        return saveResponse;
    }

    Task<SaveResponse> Cache2.SaveProjectAsync(ProjectStorageInfo projectStorageInfo)
    {
        return SaveProjectToStorage(projectStorageInfo);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Creates Local File Dialog Filter.
    /// </summary>
    /// <returns></returns>
    private static string CreateLocalFileDialogFilter()
    {
        #region Allowed Filters

        // The DorveTo product uses its resource prefix; any other product uses the TerrainCreator
        // project text.
        var filterPrefix = ProductInfoHelper.Product == Product.DorveTo ? GeneralProjectFunctionsResources.ProjectFileDialogFilterPrefix : StringResources.TerrainCreatorProject;
        var filterExt = $"*{ProductSettings.ProductKeyword()}";
        // The resolved string sits between the description and the pattern, which is an asterisk
        // followed by the product keyword.
        var filterValue = filterPrefix + StringResolver.ResolveString(-1973307195) + filterExt;

        #endregion

        #region Automatic Recovery Filters

        // The recovery pattern is the keyword followed by FileExtension; for example, keyword K
        // and extension E give the pattern *KE.
        var recoveryExt = ProductSettings.ProductKeyword() + ProductSettings.FileExtension;
        var recoveryInfoFilterExt = $"*{recoveryExt}";
        var recoveryInfoFilterValue = GeneralProjectFunctionsResources.RecoveryFileDialogFilterPrefix + StringResolver.ResolveString(-1973307195) + recoveryInfoFilterExt;

        #endregion

        // Joins the project entry and the recovery entry with another resolved string, so the
        // dialog offers both kinds of file.
        var projectFilesFilter = filterValue + StringResolver.ResolveString(-1973059198) + recoveryInfoFilterValue;

        return projectFilesFilter;
    }

    /// <summary>
    /// Lists the visible folders and the project files of the product in a folder.
    /// </summary>
    private ValidationDetails GetRootProjectFolderFullNameForLocalProjects(string initialFolderFullName, Product product)
    {
        // Works like IProjectService5.CreateProject but also lists files: folders are stored
        // through SetWarnings and matching project files through SetErrors, while a listing
        // failure adds a warning instead.
        var validationDetails = new ValidationDetails();

        try
        {
            // Hidden entries are dropped once, before the list is split into folders and files.
            var fileSystemInfoList = new DirectoryInfo(initialFolderFullName).GetFileSystemInfos("*", SearchOption.TopDirectoryOnly)
                .Where(fileSystemInfo => (fileSystemInfo.Attributes & FileAttributes.Hidden) == 0)
                .ToList();

            validationDetails.SetWarnings(fileSystemInfoList
                .Where(fileSystemInfo => fileSystemInfo.Attributes.HasFlag(FileAttributes.Directory))
                .Where(fileSystemInfo => !fileSystemInfo.Name.Equals(StringResolver.ResolveString(-1973045080), StringComparison.OrdinalIgnoreCase))
                .Where(fileSystemInfo =>
                {
                    if (_dropboxConnectionService.GetPrimaryConnection() != null &&
                        fileSystemInfo.FullName.Equals(_dropboxConnectionService.GetPrimaryConnection().DropboxRootDirectoryFullName, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }

                    if (_dropboxConnectionService.GetSecondaryConnection() != null)
                    {
                        return !fileSystemInfo.FullName.Equals(_dropboxConnectionService.GetSecondaryConnection().DropboxRootDirectoryFullName, StringComparison.OrdinalIgnoreCase);
                    }

                    return true;
                })
                .Select(fileSystemInfo => fileSystemInfo.FullName)
                .ToList());

            validationDetails.SetErrors(fileSystemInfoList
                .Where(fileSystemInfo => !fileSystemInfo.Attributes.HasFlag(FileAttributes.Directory))
                .Where(fileSystemInfo => ProductSettings.IsProductNameFor(fileSystemInfo.Extension, product))
                .Select(fileSystemInfo => fileSystemInfo.FullName)
                .ToList());
        }
        catch (Exception ex)
        {
            validationDetails.ValidationResult.AddWarning(ex);
        }

        return validationDetails;
    }

    private Task<string> SelectFile(string initialFolderFullName)
    {
        // The filter offers both normal project files and recovery files.
        var localFileDialogFilter = CreateLocalFileDialogFilter();

        return _textService.Describe(localFileDialogFilter, 1, initialFolderFullName);
    }

    /// <summary>
    /// Opens the Project and updates the recent projects.
    /// </summary>
    /// <returns></returns>
    private async Task<OpenResponse> OpenProject(ProjectStorageInfo projectStorageInfo)
    {
        var openValidation = await ValidateAndOpenProject(projectStorageInfo);

        var validationMessage = openValidation.ValidationMessage;

        if (validationMessage != null)
        {
            // Any validation message, including the one for a canceled load, goes to the dialog
            // service before the recent list is touched.
            await _dialogService.RenameAsync(validationMessage.DisplayMessage, validationMessage.DisplayCaption);
        }

        var isCanceled = openValidation.GetIsCanceled();
        // A message that is not a cancellation counts as a failure. A missing file therefore
        // counts as failed, while a canceled load counts as neither failed nor successful and
        // leaves the recent list unchanged.
        var isFailed = openValidation.ValidationMessage != null && !isCanceled;

        #region Refresh Recent Projects

        switch (projectStorageInfo.ProjectStorageType)
        {
            case ProjectStorageType.Local:
                {
                    if (isFailed)
                    {
                        // On failure the user is asked whether to drop the entry; the local path
                        // appears in the prompt, wrapped on each side with the resolved string.
                        var remove = await _dialogService.ExistsAsync(string.Format(MessageResources.RemoveRecentProject_WarningMessage, string.Concat(StringResolver.ResolveString(-1973322246), projectStorageInfo.LocalFileFullName, StringResolver.ResolveString(-1973322246)), string.Concat(Environment.NewLine, Environment.NewLine)), MessageResources.RemoveRecentProject_WarningCaption);

                        if (remove)
                        {
                            _recentProjects.UnregisterProject(projectStorageInfo.LocalFileFullName, ProductInfoHelper.Product);
                        }
                    }
                    else if (!isCanceled)
                    {
                        _recentProjects.RegisterProject(projectStorageInfo.LocalFileFullName, ProductInfoHelper.Product);
                    }

                    break;
                }

            case ProjectStorageType.DropboxTeam:
                {
                    if (isFailed)
                    {
                        // Team entries are keyed by the storage-relative name, but the prompt
                        // shows the local path.
                        var remove = await _dialogService.ExistsAsync(string.Format(MessageResources.RemoveRecentProject_WarningMessage, string.Concat(StringResolver.ResolveString(-1973322246), projectStorageInfo.LocalFileFullName, StringResolver.ResolveString(-1973322246)), string.Concat(Environment.NewLine, Environment.NewLine)), MessageResources.RemoveRecentProject_WarningCaption);

                        if (remove)
                        {
                            _recentProjects.RenameProject(projectStorageInfo.StorageFileRelativeToRootName, ProductInfoHelper.Product);
                        }
                    }
                    else if (!isCanceled)
                    {
                        _recentProjects.PinProject(projectStorageInfo.StorageFileRelativeToRootName, ProductInfoHelper.Product);
                    }

                    break;
                }

            case ProjectStorageType.DropboxPersonal:
                {
                    if (isFailed)
                    {
                        // The personal Dropbox prompt is assembled inline from resolved strings
                        // and one fixed English sentence, not from a resource format.
                        var message = string.Concat(StringResolver.ResolveString(-1973055619), projectStorageInfo.LocalFileFullName, StringResolver.ResolveString(-1973055735), Environment.NewLine, Environment.NewLine, "Please import the Dropbox project again if you want to use it.");

                        var remove = await _dialogService.ExistsAsync(message, StringResolver.ResolveString(-1973059360));

                        if (remove)
                        {
                            _recentProjects.DeleteProject(projectStorageInfo.StorageFileRelativeToRootName, ProductInfoHelper.Product);
                        }
                    }
                    else if (!isCanceled)
                    {
                        _recentProjects.UnpinProject(projectStorageInfo.StorageFileRelativeToRootName, ProductInfoHelper.Product);
                    }

                    break;
                }

            default:
                {
                    // An unknown storage type throws after the load and any dialogs have already
                    // happened.
                    throw new ArgumentOutOfRangeException();
                }
        }

        #endregion

        // The response carries only the validation message, so callers judge success by whether
        // ValidationResult is empty.
        var openResponse = new OpenResponse();

        if (openValidation.ValidationMessage != null)
        {
            openResponse.ValidationResult.Add(openValidation.ValidationMessage);
        }

        return openResponse;
    }

    /// <summary>
    /// Formats the project title shown to the user.
    /// </summary>
    private string FormatProjectTitle(string title)
    {
        // With no project open the title is empty, even if the storage state reports a non-empty
        // title.
        if (!_projectStorageState.IsOpen())
        {
            return string.Empty;
        }

        // An open project without a title shows the untitled caption.
        if (string.IsNullOrEmpty(title))
        {
            return GeneralProjectFunctionsResources.UntitledProjectCaption;
        }

        // Only the file name part is shown; a full path ending in maps\a.proj gives a.proj.
        return Path.GetFileName(title);
    }

    private void AddBeforeCloseCheck(Func<Task<bool>> beforeCloseCheck)
    {
        // Inserting at index 0 makes the list run in last-registered, first-run order.
        _beforeCloseChecks.Insert(0, beforeCloseCheck);
    }

    /// <summary>
    /// Saves the active project and reports the result to the user.
    /// </summary>
    /// <returns></returns>
    private async Task<SaveResponse> SaveActiveProjectWithFeedback()
    {
        var saveProjectResult = new SaveResponse();

        // Without pending work it returns an empty response and shows neither a dialog nor a
        // toast.
        if (!_openProjectSlot.HasPending())
        {
            return saveProjectResult;
        }

        // SaveActiveProject returns null both after a successful write and when there was nothing
        // to save, so the success toast also appears when no changes were written.
        var saveProjectValidationMessage = SaveActiveProject();

        if (saveProjectValidationMessage != null)
        {
            await _dialogService.RenameAsync(saveProjectValidationMessage.DisplayMessage, saveProjectValidationMessage.DisplayCaption);

            saveProjectResult.ValidationResult.Add(saveProjectValidationMessage);
        }
        else
        {
            await _toastPresenter.ShowToastAsync(ToastNotificationType.Success, MessageResources.SaveProject_SuccessToast);
        }

        return saveProjectResult;
    }

    /// <summary>
    /// Saves the active project if it has changes.
    /// </summary>
    /// <returns></returns>
    private ValidationMessage SaveActiveProject()
    {
        // Nothing is saved when no project is open, when it has no changes, or when the activity
        // state is inactive.
        if (_openProjectSlot.GetSelection() == null || !_openProjectSlot.GetSelection().HasChanges() || !_activityState.IsActive())
        {
            return null;
        }

        // The project's changes are committed before the document is read and written.
        _openProjectSlot.GetSelection().Commit();

        var document = _projectFile.GetValue();

        return SaveProject(_openProjectSlot.GetSelection(), document);
    }

    /// <summary>
    /// Writes the document to the project file.
    /// </summary>
    /// <returns></returns>
    private ValidationMessage SaveProject(IOpenProject openProject, object document)
    {
        // A null project throws instead of returning a message; SaveProjectToStorage relies on
        // RetrieveProjectMemento never returning null.
        if (openProject == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973059190), StringResolver.ResolveString(-1973059183));
        }

        // This check runs before any write, so if it throws, nothing is written.
        openProject.CheckProjectUniqueId();

        try
        {
            // The first failure is discarded; after a one-second pause the write is tried again,
            // which covers a briefly locked file.
            _projectFile.SetValue(document, openProject.GetLocalFileFullName());
        }
        catch (Exception)
        {
            try
            {
                const int millisecondsTimeout = 1000;

                Thread.Sleep(millisecondsTimeout);

                _projectFile.SetValue(document, openProject.GetLocalFileFullName());
            }
            catch (Exception ex)
            {
                ExceptionReporter.LogException(ex, false);

                var errorMessage = GeneralProjectFunctionsResources.ProjectNotSavedWarningMessagePrefix + "." + Environment.NewLine + Environment.NewLine + ex.Message;
                var caption = GeneralProjectFunctionsResources.ProjectNotSavedCaption;
                // A failed retry is always reported as UnauthorizedAccess, whatever the exception
                // type, with the exception message appended to the text.
                var saveError = SaveError.UnauthorizedAccess;

                return new ValidationMessage(Validationlevel.Warning, saveError.ToString(), errorMessage, caption, string.Empty);
            }
        }

        // The written file is probed with the same GetChild call that LoadProject uses; an enabled
        // result, which LoadProject treats as a parse error, turns the save into a warning that
        // includes the probe's label.
        var fileSaveResult = _projectFile.GetChild(openProject.GetLocalFileFullName());

        if (fileSaveResult.GetEnabled())
        {
            var message = GeneralProjectFunctionsResources.ProjectNotSavedWarningMessagePrefix + "." + Environment.NewLine + Environment.NewLine + fileSaveResult.GetLabel();
            var caption = GeneralProjectFunctionsResources.ProjectNotSavedCaption;
            var saveError = SaveError.ProjectNotSavedAsProjectFile;

            return new ValidationMessage(Validationlevel.Warning, saveError.ToString(), message, caption, string.Empty);
        }

        // Clearing the recovery path makes later loads read the project's own file again;
        // NotifyChanged tells slot listeners about the change.
        if (!string.IsNullOrEmpty(openProject.GetStorageInfo().RecoveryFileFullName))
        {
            // The project is saved, so the recovery file is no longer needed.

            openProject.GetStorageInfo().RecoveryFileFullName = null;

            _openProjectSlot.NotifyChanged();
        }

        // The render lifecycle is stopped only after a complete success.
        _renderLifecycle.Stop();

        return null;
    }

    /// <summary>
    /// Checks the project file and opens it.
    /// </summary>
    private async Task<OpenValidation> ValidateAndOpenProject(ProjectStorageInfo projectStorageInfo)
    {
        // Asking to open the file that is already open returns an empty result with no close
        // prompt and no reload; paths are compared ignoring case.
        if (string.Equals(projectStorageInfo.LocalFileFullName, _openProjectSlot.GetSelection()?.GetLocalFileFullName(), StringComparison.CurrentCultureIgnoreCase))
        {
            return OpenValidation.Empty();
        }

        // Checks run in order: extension, then existence, then close and load. Each early failure
        // is not marked canceled, so OpenProject treats it as a failure and offers to remove the
        // recent entry.
        var validationMessage = AreExtensionsAcceptedForOpening(projectStorageInfo.LocalFileFullName);

        if (validationMessage != null)
        {
            return new OpenValidation(validationMessage, false);
        }

        validationMessage = CheckFileExistence(projectStorageInfo.LocalFileFullName);

        if (validationMessage != null)
        {
            return new OpenValidation(validationMessage, false);
        }

        return await HandleRecoveryAndOpenProject(projectStorageInfo);
    }

    /// <summary>
    /// Closes the active project, offers a found recovery file and opens the project.
    /// </summary>
    /// <returns></returns>
    private async Task<OpenValidation> HandleRecoveryAndOpenProject(ProjectStorageInfo projectStorageInfo)
    {
        // A second open while another is in progress throws instead of waiting for the first to
        // finish.
        if (_isOpening)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973059515));
        }

        var openValidation = OpenValidation.Empty();

        // The flag is held across the whole close, reset and load sequence, including every
        // awaited dialog.
        using (IDisposableScope.Enter(_isOpening))
        {
            var isCloseCanceled = false;

            // With no open project there is nothing to close, so the checks are skipped.
            if (_openProjectSlot.GetSelection() != null)
            {
                isCloseCanceled = await RunBeforeCloseChecks();
            }

            // If a check cancels, nothing is reset or loaded, and the empty validation created
            // above is returned.
            if (!isCloseCanceled)
            {
                // Shared state is reset only after the previous project has been released.
                ResetProjectState();

                using (ILogger3.Start("ImportProject"))
                {
                    #region Try Find RecoveryRecord

                    // Looks up an unanswered record by the original path of the file being opened.
                    var projectRecoveryRecordStorable = FindRecoveryRecord(projectStorageInfo.LocalFileFullName);

                    if (projectRecoveryRecordStorable != null)
                    {
                        var recoveryFileCheck = _projectFile.GetChild(projectRecoveryRecordStorable.RecoveryProjectFileFullName);

                        // The copy is offered only when the probe is neither enabled nor hidden,
                        // the two states LoadProject rejects as a parse error or an incompatible
                        // version, so a copy that cannot be loaded is never offered.
                        if (!recoveryFileCheck.GetEnabled() && !recoveryFileCheck.GetIsHidden())
                        {
                            // Each line of the prompt shows the file's last write time followed by
                            // its label.
                            var originalFileInfo = string.Concat(FormatFileTimestamp(projectRecoveryRecordStorable.OriginalProjectFileFullName), StringResolver.ResolveString(-1973054867), StringResources.Original, StringResolver.ResolveString(-1973377187));
                            var recoveryFileInfo = string.Concat(FormatFileTimestamp(projectRecoveryRecordStorable.RecoveryProjectFileFullName), StringResolver.ResolveString(-1973054867), StringResources.Autosaved, StringResolver.ResolveString(-1973377187));

                            var message = string.Format(MessageResources.ProjectRecoveryInfo_Message, originalFileInfo, recoveryFileInfo, StringResolver.ResolveString(-1973052241));

                            var accepted = await _dialogService.ConfirmOverwriteAsync(message, MessageResources.ProjectRecoveryInfo_Caption);

                            // The answer is recorded before loading, so the record is not offered
                            // again either way; the call also prunes old records and deletes
                            // unreferenced recovery files.
                            RemoveProjectRecoveryRecord(projectStorageInfo.LocalFileFullName, accepted);

                            if (accepted)
                            {
                                // LoadProject then reads the recovery copy, while the project
                                // keeps its original local path for later saves.
                                projectStorageInfo.RecoveryFileFullName = projectRecoveryRecordStorable.RecoveryProjectFileFullName;
                            }
                        }
                    }

                    #endregion

                    openValidation = await OpenAndInitializeProject(projectStorageInfo);
                }
            }
        }

        return openValidation;
    }

    private void ResetProjectState()
    {
        _resettable.Reset();
    }

    /// <summary>
    /// Checks if Extension is accepted for Opening.
    /// </summary>
    /// <returns></returns>
    private ValidationMessage AreExtensionsAcceptedForOpening(string localFileFullName)
    {
        var productNames = ProductSettings.GetProductNames();

        // A name passes when it ends with any product name, ignoring case; for example, .PROJ
        // passes if .proj is listed.
        var isSupportedFile = productNames.Any(ext => localFileFullName.EndsWith(ext, StringComparison.OrdinalIgnoreCase));

        ValidationMessage validationMessage = null;

        if (!isSupportedFile)
        {
            // The message lists all accepted names, separated by commas.
            var message = string.Format(GeneralProjectFunctionsResources.ProjectNotOpenedInvalidProjectFileExtension, Environment.NewLine, string.Join(", ", productNames));
            var caption = GeneralProjectFunctionsResources.ProjectNotOpenedCaption;

            validationMessage = ValidationMessage.CreateWarningMessage(null, message, caption);
        }

        return validationMessage;
    }

    private ValidationMessage CheckFileExistence(string localFileFullName)
    {
        ValidationMessage validationMessage = null;

        // A path that does not exist produces a warning; no other properties of the file are
        // checked here.
        if (!File.Exists(localFileFullName))
        {
            var message = string.Format(GeneralProjectFunctionsResources.FileNotExistsWarningMessage, localFileFullName, Environment.NewLine);
            var caption = GeneralProjectFunctionsResources.ProjectNotOpenedCaption;

            validationMessage = ValidationMessage.CreateWarningMessage(null, message, caption);
        }

        return validationMessage;
    }

    /// <summary>
    /// Asks the user to save unsaved changes; returns true if closing is canceled.
    /// </summary>
    /// <returns></returns>
    private async Task<bool> ConfirmUnsavedChanges()
    {
        var isCloseCanceled = false;

        // The prompt appears only when the state is active and the open project reports changes;
        // comparing with true treats a null selection as no changes.
        if (_activityState.IsActive() && _openProjectSlot.GetSelection()?.HasChanges() == true)
        {
            // The resource text is used when the open project has no local path.
            var projectSavableTitle = _openProjectSlot.GetSelection()?.GetLocalFileFullName() ??
                                      GeneralProjectFunctionsResources.UnsavedChangesForProjectFile;

            var messageBoxResult = await _dialogService.ShowMessageBoxAsync(string.Format(GeneralProjectFunctionsResources.UnsavedChangesWarningMessage, Environment.NewLine, projectSavableTitle), GeneralProjectFunctionsResources.UnsavedChangesWarningCaption);

            // Yes saves, and a failed save shows its message and cancels the close so unsaved work
            // is not dropped; No closes without saving; any other result cancels.
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                var saveProjectValidationMessage = SaveActiveProject();

                if (saveProjectValidationMessage != null)
                {
                    await _dialogService.RenameAsync(saveProjectValidationMessage.DisplayMessage, saveProjectValidationMessage.DisplayCaption);

                    isCloseCanceled = true;
                }
            }
            else if (messageBoxResult != MessageBoxResult.No)
            {
                isCloseCanceled = true;
            }
        }

        return isCloseCanceled;
    }

    private void CloseActiveProject()
    {
        // The project is disposed before the slot is cleared, and listeners are notified last,
        // when the slot is already empty.
        if (_openProjectSlot.GetSelection() != null)
        {
            _openProjectSlot.GetSelection().Dispose();
            _openProjectSlot.SetSelection(null);
            _openProjectSlot.NotifyChanged();
        }
    }

    /// <summary>
    /// Runs the checks before closing; closes the active project unless a check cancels it.
    /// </summary>
    /// <returns></returns>
    private async Task<bool> RunBeforeCloseChecks()
    {
        // With no open project there is nothing to close, so the method reports that nothing was
        // canceled.
        if (_openProjectSlot.GetSelection() == null)
        {
            return false;
        }

        var isCloseCanceled = false;

        // The first check that returns true stops the loop, and the remaining checks are not run.
        foreach (var beforeCloseCheck in _beforeCloseChecks)
        {
            isCloseCanceled = await beforeCloseCheck();

            if (isCloseCanceled)
            {
                break;
            }
        }

        // The project is released only when every check has passed.
        if (!isCloseCanceled)
        {
            ReleaseActiveProject();
        }

        return isCloseCanceled;
    }

    private void ReleaseActiveProject()
    {
        // The render lifecycle is started before the project is closed.
        _renderLifecycle.Start();

        CloseActiveProject();
    }

    /// <summary>
    /// Saves the active project to the given storage and reports the result to the user.
    /// </summary>
    /// <returns></returns>
    private async Task<SaveResponse> SaveProjectToStorage(ProjectStorageInfo projectStorageInfo)
    {
        var saveProjectResult = new SaveResponse();

        // Without pending work it returns an empty response and shows no dialog or toast.
        if (!_openProjectSlot.HasPending())
        {
            return saveProjectResult;
        }

        // The target storage is validated first; a message from it skips the write and goes
        // straight to the dialog below.
        var saveProjectValidationMessage = _storageQuery.ValidateStorage(projectStorageInfo.LocalFileFullName);

        if (saveProjectValidationMessage == null)
        {
            // The same path, compared case-sensitively here unlike in the open check, means a
            // plain save of the active project.
            if (string.Equals(projectStorageInfo.LocalFileFullName, _openProjectSlot.GetSelection()?.GetLocalFileFullName(), StringComparison.CurrentCulture))
            {
                saveProjectValidationMessage = SaveActiveProject();
            }
            else
            {
                // The document is read before closing, because CloseActiveProject disposes the
                // current project. A new project for the target storage then becomes active, and
                // NotifyChanged is raised only if the write succeeds.
                var document = _projectFile.GetValue();

                CloseActiveProject();

                _openProjectSlot.SetSelection(RetrieveProjectMemento(projectStorageInfo));

                saveProjectValidationMessage = SaveProject(_openProjectSlot.GetSelection(), document);

                if (saveProjectValidationMessage == null)
                {
                    _openProjectSlot.NotifyChanged();
                }
            }
        }

        if (saveProjectValidationMessage != null)
        {
            await _dialogService.RenameAsync(saveProjectValidationMessage.DisplayMessage, saveProjectValidationMessage.DisplayCaption);

            saveProjectResult.ValidationResult.Add(saveProjectValidationMessage);
        }
        else
        {
            await _toastPresenter.ShowToastAsync(ToastNotificationType.Success, MessageResources.SaveProject_SuccessToast);
        }

        return saveProjectResult;
    }

    /// <summary>
    /// Creates the open project for the given storage.
    /// </summary>
    /// <returns></returns>
    private IOpenProject RetrieveProjectMemento(ProjectStorageInfo projectStorageInfo)
    {
        // Both Dropbox storage types count as cloud storage; local storage leaves both flags below
        // false.
        var cloudStorageSaveRequired = projectStorageInfo.ProjectStorageType == ProjectStorageType.DropboxTeam || projectStorageInfo.ProjectStorageType == ProjectStorageType.DropboxPersonal;

        var isLocalFile = false;
        var isStreamFile = false;

        if (cloudStorageSaveRequired)
        {
            try
            {
                // Any failure while querying the Dropbox service leaves both flags false and is
                // only logged.
                var dropboxAccountType = ProjectStorageTypeConverter.ConvertToDropboxAccountType(projectStorageInfo.ProjectStorageType);

                isLocalFile = _dropboxService.IsAccountValid(dropboxAccountType, projectStorageInfo.LocalFileFullName);

                isStreamFile = _dropboxService.IsAccountActive(dropboxAccountType, projectStorageInfo.StorageFileRelativeToRootName);
            }
            catch (Exception ex)
            {
                ExceptionReporter.LogException(ex, false);
            }
        }

        // The open project receives the storage info, the user identity, the flags and
        // _titleSetter.SetTitle as a callback.
        return new ProjectDocument2(
            projectStorageInfo,
            _userSession.GetUserName(),
            _accountProfile.Email,
            _accountProfile.GetDisplayName(),
            isLocalFile,
            isStreamFile,
            cloudStorageSaveRequired,
            _titleSetter.SetTitle);
    }

    /// <summary>
    /// Opens the project, initializes it and saves it when the load requires it.
    /// </summary>
    /// <returns></returns>
    private async Task<OpenValidation> OpenAndInitializeProject(ProjectStorageInfo projectStorageInfo)
    {
        // The new project is placed in the slot before loading, so a failure can close it through
        // CloseActiveProject.
        _openProjectSlot.SetSelection(RetrieveProjectMemento(projectStorageInfo));

        var projectLoadOutcome = await LoadProject(_openProjectSlot.GetSelection());

        var openValidation = projectLoadOutcome.GetValidation();
        var validationMessage = openValidation.ValidationMessage;
        var isClean = projectLoadOutcome.GetFirstFlag();
        var requiresSave = projectLoadOutcome.GetSecondFlag();

        if (validationMessage == null)
        {
            // On success listeners are notified first, and then the render lifecycle is
            // initialized.
            _openProjectSlot.NotifyChanged();

            _renderLifecycle.Initialize();

            var hasRecoveryFile = !string.IsNullOrEmpty(_openProjectSlot.GetSelection().GetStorageInfo().RecoveryFileFullName);

            // It is stopped only when the load reported a clean state and no recovery copy was
            // used, so a project loaded from a recovery copy stays in the state left by
            // Initialize.
            if (isClean && !hasRecoveryFile)
            {
                _renderLifecycle.Stop();
            }

            if (requiresSave)
            {
                // If the load asked for a save, the project is saved at once with the usual dialog
                // or toast.
                await SaveActiveProjectWithFeedback();
            }
        }
        else
        {
            // On any load failure the half-opened project is disposed and the slot is cleared.
            CloseActiveProject();
        }

        return openValidation;
    }

    /// <summary>
    /// Loads the project file, or its recovery file, into the open project.
    /// </summary>
    /// <returns></returns>
    private async Task<ProjectLoadOutcome> LoadProject(IOpenProject openProject)
    {
        ValidationMessage validationMessage = null;

        var isCanceled = false;
        var isClean = true;
        var requiresSave = false;
        var isLinked = openProject.GetLinkedFlag();

        // The recovery copy is loaded when one was accepted; otherwise the project's own file is
        // loaded.
        var projectFileFullName = string.IsNullOrEmpty(openProject.GetStorageInfo().RecoveryFileFullName)
            ? openProject.GetLocalFileFullName()
            : openProject.GetStorageInfo().RecoveryFileFullName;

        try
        {
            // The progress scope is disposed when loading ends, whether it succeeds or throws.
            using (var progress = await _progressDialogService.UnloadContent())
            {
                await progress.OnNotifyAsync()(0.05, MessageResources.LoadingProject_ProgressCaption);

                // Maps load progress from 0 to 1 onto 0.05 to 1.0; for example, 0.5 becomes 0.05 +
                // 0.475 = 0.525.
                Func<double, string, Task> reportProgress = (percentage, text) => progress.OnMessageAsync()(0.05 + 0.95 * percentage, text);

                var projectProcessingResult = _projectFile.GetChild(projectFileFullName);

                #region Check the project file load state.

                // An enabled probe is reported as a parse error and a hidden probe as an
                // incompatible version; in both cases isClean stays true and requiresSave stays
                // false.
                if (projectProcessingResult.GetEnabled())
                {
                    validationMessage = ValidationMessage.CreateWarningMessage(
                        null,
                        string.Format(GeneralProjectFunctionsResources.ProjectFileParseErrorMessage, Environment.NewLine),
                        GeneralProjectFunctionsResources.ProjectFileParseErrorCaption);
                }
                else if (projectProcessingResult.GetIsHidden())
                {
                    validationMessage = ValidationMessage.CreateWarningMessage(
                        null,
                        string.Format(GeneralProjectFunctionsResources.IncompatibleProjectVersionMessage, string.Empty, Environment.NewLine),
                        GeneralProjectFunctionsResources.IncompatibleProjectVersionCaption);
                }
                else
                {
                    var projectDirectoryName = Path.GetDirectoryName(openProject.GetLocalFileFullName());

                    #region Update the project file version.

                    // When the probe's GetPriority differs from _projectFile.GetCount(), the
                    // project is retitled to a name formatted from the original base name and that
                    // value, placed in the original folder.
                    if (projectProcessingResult.GetPriority() != _projectFile.GetCount())
                    {
                        var updatedFileName = string.Format(StringResolver.ResolveString(-1973059451), Path.GetFileNameWithoutExtension(openProject.GetLocalFileFullName()), projectProcessingResult.GetPriority());
                        var updatedFileFullName = Path.Combine(projectDirectoryName, updatedFileName);
                        var isNewFile = !File.Exists(updatedFileFullName);

                        openProject.ApplyTitle(updatedFileFullName);

                        // The notice is shown only when no file with the new name exists yet.
                        if (isNewFile)
                        {
                            await _dialogService.CopyFileAsync(string.Format(GeneralProjectFunctionsResources.ProjectUpdateInfoMessage, StringResolver.ResolveString(-1973090293), updatedFileName), GeneralProjectFunctionsResources.ProjectUpdateInfoCaption);
                        }
                    }

                    #endregion

                    // The probe's tag is loaded, but the path passed is the project's local path
                    // even when the recovery copy was probed.
                    var projectLoadResult = await _projectFile.ProcessAsync(projectProcessingResult.GetTag(), openProject.GetLocalFileFullName(), reportProgress, isLinked);

                    isClean = projectLoadResult.GetPrimary();
                    requiresSave = projectLoadResult.GetSecondary();
                }

                #endregion
            }
        }
        catch (IOException)
        {
            // An I/O error becomes a warning that is not marked canceled, so OpenProject treats it
            // as a failure; exceptions of other types propagate to the caller.
            validationMessage = ValidationMessage.CreateWarningMessage(
                string.Empty,
                MessageResources.ProjectLoadFailed_WarningMessage,
                MessageResources.ProjectLoadFailed_WarningCaption);
        }
        catch (OperationCanceledException)
        {
            // The user has canceled loading the project.

            validationMessage = ValidationMessage.CreateWarningMessage(
                StringResolver.ResolveString(-1973059421),
                MessageResources.ProjectLoadCancelled_WarningMessage,
                MessageResources.ProjectLoadCancelled_WarningCaption);

            // Marking the cancel lets OpenProject leave the recent-projects list unchanged.
            isCanceled = true;
        }

        // The flags are ignored by OpenAndInitializeProject whenever a validation message is
        // present.
        return new ProjectLoadOutcome(new OpenValidation(validationMessage, isCanceled), isClean, requiresSave);
    }

    #endregion
}
