/*
 * Creates new projects on disk, moves the open project into a Dropbox folder, and reports the
 * sharing state and members of the current Dropbox project. Creating a project trims and
 * normalizes the name, makes its folder, validates the parent folder, saves through the project
 * operations service and then selects the chosen profile. The two load methods ask the Dropbox
 * service about the current project's folder and turn each access rule into a MemberRecord; a
 * failed lookup is logged and answered with a placeholder carrying the share-error text. Sync and
 * save both go through MoveProjectAsync, which saves the project under a new folder, copies every
 * data source beside it and repoints the sources, rolling back on file errors. Two observables,
 * built once in the constructor, combine the storage info stream with the connection streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// Everything except the two observable properties is a read-only dependency set in the
/// constructor, so the class holds no mutable state of its own beyond those streams.
/// </summary>
internal sealed class ProjectSharingService2 : IProjectOperations, ISharingStatusProvider, DropboxProjectFeatureService, IChangeStream
{
    private readonly IDropboxService3 _dropboxService3;
    private readonly IDropboxConnectionService _connectionService;
    private readonly IDropboxService _dropboxService;
    private readonly IFileDialogService _fileDialogService;
    private readonly IProjectStorageState _storageState;
    private readonly IStyleWriter _styleWriter;
    private readonly IProjectOperationsService _projectOperations;
    private readonly Cache2 _projectCache;
    private readonly IProjectStorageQuery _storageQuery;
    private readonly IDataProvider _dataProvider;
    private readonly IItemRepository _itemRepository;
    private readonly AccountEvents _accountEvents;
    private readonly IObservable<bool> _sharingStatus;

    public ProjectSharingService2(
        IDropboxService3 dropboxService3,
        IDropboxConnectionService connectionService,
        IDropboxService dropboxService,
        IFileDialogService fileDialogService,
        IProjectStorageState storageState,
        IStyleWriter styleWriter,
        IProjectOperationsService projectOperations,
        Cache2 projectCache,
        IProjectStorageQuery storageQuery,
        IItemRepository itemRepository,
        IDataProvider dataProvider,
        AccountEvents accountEvents)
    {
        _dropboxService3 = dropboxService3;
        _connectionService = connectionService;
        _dropboxService = dropboxService;
        _fileDialogService = fileDialogService;
        _storageState = storageState;
        _styleWriter = styleWriter;
        _projectOperations = projectOperations;
        _projectCache = projectCache;
        _storageQuery = storageQuery;
        _dataProvider = dataProvider;
        _itemRepository = itemRepository;
        _accountEvents = accountEvents;
        // The storage state's read-only stream is passed on unchanged as SharingStatus.
        _sharingStatus = storageState.ObserveIsReadOnly();
        // The two change streams are assigned only here, so ObserveBusy and ObserveChanges return
        // the same instances to every subscriber.
        InitializeSharingObservables(storageState, connectionService);
    }

    private IObservable<bool> CanShareChanges { get; set; }

    private IObservable<(string, string)> MoveToLabelChanges { get; set; }

    IObservable<bool> IChangeStream.ObserveBusy() => CanShareChanges;

    IObservable<(string, string)> IChangeStream.ObserveChanges() => MoveToLabelChanges;

    IObservable<bool> ISharingStatusProvider.SharingStatus => _sharingStatus;

    /// <summary>
    /// On every failure path the first tuple item is null and the reason is carried in the
    /// validated response; only a successful save returns the storage info.
    /// </summary>
    async Task<Tuple<ProjectStorageInfo, ValidatedResponse>> IProjectOperations.OpenStorageProject(string projectName, string parentFolder, Guid profileId)
    {
        var response = new ValidatedResponse();

        if (await _projectCache.CanCloseAsync())
        {
            response.ValidationResult.AddWarning((object)CreateError.ProjectNotClosed.ToString(), GeneralProjectFunctionsResources.ProjectCreationCancelledProjectNotClosedWarningMessage);
            return new Tuple<ProjectStorageInfo, ValidatedResponse>(null, response);
        }

        // The suffix is stripped repeatedly, so a name ending in it twice loses both copies and
        // the file name built below carries it exactly once; a name made only of the suffix leaves
        // an empty name and the folder path becomes the parent folder itself.
        projectName = projectName.Trim();
        while (projectName.EndsWith(ProductSettings.PrimaryName))
        {
            projectName = projectName.Substring(0, projectName.Length - ProductSettings.PrimaryName.Length);
        }

        string projectFolder = Path.Combine(parentFolder, projectName);
        try
        {
            // An already existing folder is not an error here, so it is reused.
            Directory.CreateDirectory(projectFolder);
        }
        catch (Exception ex)
        {
            string message;
            // A permission failure gets its own message without the path; any other exception
            // reports the folder path plus the exception text.
            if (ex is UnauthorizedAccessException)
            {
                message = MessageResources.NewProject_NoPermissionInFolderWarning;
            }
            else
            {
                message = string.Format(GeneralProjectFunctionsResources.NewProjectDirectoryNotCreatedWarningMessage, projectFolder) + StringResolver.ResolveString(-1973082143) + ex.Message;
            }

            response.ValidationResult.AddError(CreateError.DirectoryNotCreated.ToString(), message, string.Empty);
            return new Tuple<ProjectStorageInfo, ValidatedResponse>(null, response);
        }

        string projectFileName = projectName + ProductSettings.PrimaryName;
        string projectFile = Path.Combine(projectFolder, projectFileName);

        // A non-null result means the parent folder failed validation, and that response is
        // returned as the caller's answer.
        ValidatedResponse folderValidation = _dropboxService3.ValidatePath(parentFolder, default(Product?));
        if (folderValidation != null)
        {
            return new Tuple<ProjectStorageInfo, ValidatedResponse>(null, folderValidation);
        }

        ProjectStorageInfo storageInfo = _storageQuery.GetStorageInfo(projectFile);
        SurveyProfile profile = _itemRepository.GetItem(profileId);
        SaveResponse saveResponse = await _projectOperations.SaveProjectAsync(storageInfo, string.Empty, profile);
        // Warnings count as failure just like errors, and the save's validation result replaces
        // the empty one.
        if (saveResponse.HasWarnings() || saveResponse.HasErrors())
        {
            response.ValidationResult = saveResponse.ValidationResult;
            return new Tuple<ProjectStorageInfo, ValidatedResponse>(null, response);
        }

        // The profile is selected only after the save succeeded.
        _itemRepository.Select(profileId);
        return new Tuple<ProjectStorageInfo, ValidatedResponse>(storageInfo, response);
    }

    Task<OpenResponse> IProjectOperations.OpenProjectFromPath(string projectPath, string storageRoot, string relativePath, string accountName)
    {
        return _projectOperations.OpenTerrainAsync(projectPath, storageRoot, relativePath, accountName);
    }

    async Task<SurveyState> DropboxProjectFeatureService.LoadUploadAsync()
    {
        ProjectStorageInfo storageInfo = _storageState.GetStorageInfo();
        // Starts as null so the log message can still include it when the call throws before the
        // deconstruction assigns it.
        string accountDetail = null;
        StorageAccessRequest request;
        try
        {
            (request, accountDetail) = await _dropboxService.GetAccountTokenAsync(
                ProjectStorageTypeConverter.ConvertToDropboxAccountType(storageInfo.ProjectStorageType),
                Path.GetDirectoryName(storageInfo.StorageFileRelativeToRootName));
        }
        catch (Exception ex)
        {
            // The failure is logged and replaced by a SurveyState whose only set value is the
            // share-error title, so callers get an object instead of an exception.
            ExceptionReporter.LogError(new Exception(
                StringResolver.ResolveString(-1973154067) + storageInfo.StorageFileRelativeToRootName +
                StringResolver.ResolveString(-1973154144) +
                string.Format(StringResolver.ResolveString(-1973154135), storageInfo.ProjectStorageType, accountDetail) +
                ex.Message, ex), false);

            string errorTitle = MessageResources.ShareProject_ShareError;
            var errorState = new SurveyState();
            errorState.SetTitle(errorTitle);
            return errorState;
        }

        return CreateSurveyState(request);
    }

    async Task<ItemListHolder> DropboxProjectFeatureService.LoadDownloadAsync()
    {
        ProjectStorageInfo storageInfo = _storageState.GetStorageInfo();
        IReadOnlyCollection<AccessRule> rules;
        try
        {
            rules = await _dropboxService.GetAccountFolders(
                ProjectStorageTypeConverter.ConvertToDropboxAccountType(storageInfo.ProjectStorageType),
                Path.GetDirectoryName(storageInfo.StorageFileRelativeToRootName));
        }
        catch (Exception ex)
        {
            // As in the upload path, the failure is logged and turned into a holder named with the
            // share-error text and no items.
            ExceptionReporter.LogError(new Exception(string.Format(StringResolver.ResolveString(-1973154214), storageInfo.StorageFileRelativeToRootName, storageInfo.ProjectStorageType, ex.Message), ex), false);

            string errorName = MessageResources.ShareProject_ShareError;
            var errorHolder = new ItemListHolder();
            errorHolder.SetName(errorName);
            return errorHolder;
        }

        // Ordering by the locked flag descending puts records built from NamedStorageAccess rules,
        // which are locked, before user accounts; ties are then sorted by permission ascending.
        List<MemberRecord> members = rules
            .Select(rule => CreateMemberRecord(rule))
            .OrderByDescending(member => member.GetLocked())
            .ThenBy(member => member.GetPermission())
            .ToList();

        var holder = new ItemListHolder();
        holder.SetItems(members);
        return holder;
    }

    async Task DropboxProjectFeatureService.SyncAsync()
    {
        // The target is the local path of the primary connection's home directory under its root.
        string targetFolder = LocalDropboxPathHelper.GetLocalPathForDropboxRelativeToRootPath(
            _connectionService.GetPrimaryConnection().DropboxRootDirectoryFullName,
            _connectionService.GetPrimaryConnection().DropboxHomeDirectoryRelativeToRootName);
        await MoveProjectAsync(targetFolder);
    }

    async Task DropboxProjectFeatureService.SaveAsync()
    {
        // Unlike SyncAsync, the secondary connection's root directory is used directly as the
        // target.
        await MoveProjectAsync(_connectionService.GetSecondaryConnection().DropboxRootDirectoryFullName);
    }

    /// <summary>
    /// Entries are mapped through the same CreateMemberRecord used for downloads, and the request's
    /// permission and access checks are copied onto the state.
    /// </summary>
    private static SurveyState CreateSurveyState(StorageAccessRequest request)
    {
        var state = new SurveyState();
        state.SetItems(request.GetEntries().Select(rule => CreateMemberRecord(rule)).ToList());
        state.SetPermission(request.GetPermission());
        state.SetIsActive(request.CanRead());
        state.SetIsHidden(request.CanDelete());
        state.SetIsLocked(request.CanWrite());
        return state;
    }

    /// <summary>
    /// User accounts give name and email and stay unlocked; named storage gives its name, an empty
    /// owner and locked; any other rule type leaves name, owner and lock unset but still gets the
    /// permission flags below.
    /// </summary>
    private static MemberRecord CreateMemberRecord(AccessRule rule)
    {
        var member = new MemberRecord();

        if (rule is IUserAccount userAccount)
        {
            member.MemberName = userAccount.GetStorageUser().UserName;
            member.SetOwnerName(userAccount.GetStorageUser().EmailAddress);
            member.SetLocked(false);
        }
        else if (rule is NamedStorageAccess namedAccess)
        {
            member.MemberName = namedAccess.GetStorageName();
            member.SetOwnerName(string.Empty);
            member.SetLocked(true);
        }

        member.SetPermission(rule.GetAccessPermission());
        member.SetVisible(rule.CanRevokeSharedAccess());
        member.SetEditable(rule.CanAllowModify());
        member.SetRecursive(rule.CanRevokeAccess());
        return member;
    }

    private void InitializeSharingObservables(IProjectStorageState storageState, IDropboxConnectionService connectionService)
    {
        IObservable<DropboxConnection> connections = connectionService.ObserveConnections();
        IObservable<DropboxConnection> activeConnections = connectionService.ObserveActiveConnections();
        // CombineLatest emits only after both sources have emitted once, then again on every later
        // emission of either, pairing the newest values.
        IObservable<(DropboxConnection, DropboxConnection)> connectionPairs =
            connections.CombineLatest(activeConnections, (connection, activeConnection) => (connection, activeConnection));
        IObservable<ProjectStorageInfo> storageInfo = storageState.ObserveStorageInfo();

        // True needs at least one of the two connections and a project whose storage is not local.
        CanShareChanges = storageInfo.CombineLatest(connectionPairs, (info, pair) =>
            (pair.Item1 != null || pair.Item2 != null) && info != null && info.ProjectStorageType != ProjectStorageType.Local);

        // Each combined emission recomputes both menu labels from the current storage info and
        // connections.
        MoveToLabelChanges = storageInfo.CombineLatest(connectionPairs, (info, pair) => GetMoveToLabels(info, pair));
    }

    /// <summary>
    /// Example: a local project with only the second connection present yields (null, MoveTo
    /// formatted with that account name).
    /// </summary>
    private static (string, string) GetMoveToLabels(ProjectStorageInfo storageInfo, (DropboxConnection, DropboxConnection) connections)
    {
        if (storageInfo == null)
        {
            return (null, null);
        }

        ProjectStorageType storageType = storageInfo.ProjectStorageType;
        // A project already stored in Dropbox gets no move labels at all.
        if (storageType == ProjectStorageType.DropboxTeam || storageType == ProjectStorageType.DropboxPersonal)
        {
            return (null, null);
        }

        string format = StringResources.MoveTo;

        string firstLabel = null;
        if (connections.Item1 != null)
        {
            firstLabel = string.Format(format, connections.Item1.AccountName);
        }

        string secondLabel = null;
        if (connections.Item2 != null)
        {
            secondLabel = string.Format(format, connections.Item2.AccountName);
        }

        return (firstLabel, secondLabel);
    }

    private async Task MoveProjectAsync(string targetFolder)
    {
        string currentLocation = _storageState.GetLocation();
        string fileName = Path.GetFileName(currentLocation);
        string projectName = Path.GetFileNameWithoutExtension(currentLocation);
        string projectFolder = Path.Combine(targetFolder, projectName);
        // A unique path is chosen so an existing folder of the same name is never reused.
        projectFolder = PathHelper.GetUniqueDirectoryPath(projectFolder);
        Directory.CreateDirectory(projectFolder);
        string newLocation = Path.Combine(projectFolder, fileName);

        ProjectStorageInfo newStorageInfo = _storageQuery.GetStorageInfo(newLocation);
        // The project is first saved under the new location; on warnings or errors the move stops
        // before any file is copied.
        SaveResponse saveResponse = await SaveProjectAsAsync(newStorageInfo);
        if (saveResponse.HasWarnings() || saveResponse.HasErrors())
        {
            return;
        }

        // createdFiles lists what the rollback deletes, and repointedSources keeps each source's
        // original TextFlag so it can be restored.
        var createdFiles = new List<string>();
        createdFiles.Add(targetFolder);
        var repointedSources = new List<(IInputStatus Source, TextFlag Original)>();

        try
        {
            // The sources are taken as a list before the loop because SetStyleSource repoints them
            // while iterating.
            foreach (IInputStatus source in _dataProvider.GetSources().ToList())
            {
                string sourcePath = source.GetValidatedFile().GetText();
                string copyName = Path.GetFileName(sourcePath);
                string copyPath = Path.Combine(projectFolder, copyName);
                int suffix = 1;
                // Example: copying data.csv into a folder that already holds data.csv and
                // data_1.csv ends on data_2.csv.
                while (File.Exists(copyPath))
                {
                    copyPath = Path.Combine(projectFolder, Path.GetFileNameWithoutExtension(copyName) + "_" + suffix++ + Path.GetExtension(copyName));
                }

                // A name already taken in the new folder gets a numbered suffix, so no copy
                // replaces another file.
                File.Copy(sourcePath, copyPath, true);
                createdFiles.Add(copyPath);
                // The original flag is recorded before SetStyleSource replaces it.
                repointedSources.Add((source, source.GetValidatedFile()));
                // The new TextFlag changes only the path and keeps the original flag value.
                _styleWriter.SetStyleSource(source, new TextFlag(copyPath, source.GetValidatedFile().GetFlag()));
            }
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            foreach (string createdFile in createdFiles)
            {
                // Delete errors are swallowed so the rollback still reaches every remaining entry
                // and restores the sources.
                try
                {
                    File.Delete(createdFile);
                }
                catch (Exception)
                {
                }
            }

            // Sources already repointed at a copy go back to their original files.
            foreach (var repointed in repointedSources)
            {
                _styleWriter.SetStyleSource(repointed.Source, repointed.Original);
            }

            string message = MessageResources.MoveProjectFailed_WarningMessage + StringResolver.ResolveString(-1973052241) + ex.Message;
            // The failure message and caption are shown through the file dialog service before the
            // project is saved back.
            await _fileDialogService.RenameAsync(message, MessageResources.MoveProjectFailed_WarningCaption);

            ProjectStorageInfo originalStorageInfo = _storageQuery.GetStorageInfo(currentLocation);
            // Saving back to the original location also re-registers the project through
            // SaveProjectAsAsync.
            await SaveProjectAsAsync(originalStorageInfo);
            return;
        }

        // Saved only after every copy succeeded, so the stored project refers to the copied
        // sources.
        await _projectCache.SaveCurrentProjectAsync();

        try
        {
            // Failing to delete the old project file does not stop the move; it is still
            // unregistered below.
            File.Delete(currentLocation);
        }
        catch (Exception)
        {
        }

        _accountEvents.UnregisterProject(currentLocation, ProductInfoHelper.Product);
    }

    private async Task<SaveResponse> SaveProjectAsAsync(ProjectStorageInfo storageInfo)
    {
        // Registration happens only after a save with no warnings and no errors.
        SaveResponse response = await _projectCache.SaveProjectAsync(storageInfo);
        if (!response.HasWarnings() && !response.HasErrors())
        {
            // Local projects are registered by full path, team projects pinned and personal
            // projects unpinned by root-relative path; any other storage type throws after the
            // save has already been written.
            switch (storageInfo.ProjectStorageType)
            {
                case ProjectStorageType.Local:
                    _accountEvents.RegisterProject(storageInfo.LocalFileFullName, ProductInfoHelper.Product);
                    break;
                case ProjectStorageType.DropboxTeam:
                    _accountEvents.PinProject(storageInfo.StorageFileRelativeToRootName, ProductInfoHelper.Product);
                    break;
                case ProjectStorageType.DropboxPersonal:
                    _accountEvents.UnpinProject(storageInfo.StorageFileRelativeToRootName, ProductInfoHelper.Product);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        return response;
    }
}
