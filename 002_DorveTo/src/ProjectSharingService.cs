/*
 * Lets a user share or unshare the project's folder and check access to it, by passing requests to
 * the Dropbox service for the folder that holds the project's storage file. Each request reads the
 * current storage info, converts the storage type with ProjectStorageTypeConverter and sends the
 * directory part of the file's root-relative name plus the given local path. For a share with an
 * email address, two callbacks go with the request: the first warns about unrelated items in the
 * project folder, and the second warns about source files outside it and then copies them in and
 * repoints each source at its copy. The unshare and access-check paths log any exception and turn
 * it into a permission warning; a null message means success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Aspects.ExceptionHandling.OLD;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class ProjectSharingService : IAccessPermissionValidator
{
  /// <summary>
  /// Receives every share, unshare and access-check request this class makes.
  /// </summary>
  private readonly IDropboxService _dropBoxWebRequestService;
  /// <summary>
  /// Its ExistsAsync result is read as the user's answer to each warning; false stops the flow.
  /// </summary>
  private readonly IFileDialogService _confirmDialogService;
  /// <summary>
  /// Supplies the storage info, location, display name and file name used to decide which files
  /// belong to the project.
  /// </summary>
  private readonly IProjectStorageState _projectStorageObject;
  /// <summary>
  /// After a source file is copied into the share folder, its source is repointed here to the
  /// copied path.
  /// </summary>
  private readonly IStyleWriter _presentationModeEventChannel;
  /// <summary>
  /// GetSources supplies the source files that must sit inside the share folder.
  /// </summary>
  private readonly IDataProvider _undoRedoManagerService;

  public ProjectSharingService(
    IDropboxService dropBoxWebRequestService,
    IFileDialogService confirmDialogService,
    IProjectStorageState projectStorageObject,
    IStyleWriter presentationModeEventChannel,
    IDataProvider undoRedoManagerService)
  {
    this._dropBoxWebRequestService = dropBoxWebRequestService;
    this._confirmDialogService = confirmDialogService;
    this._projectStorageObject = projectStorageObject;
    this._presentationModeEventChannel = presentationModeEventChannel;
    this._undoRedoManagerService = undoRedoManagerService;
  }

  /// <summary>
  /// Shares the folder with one email address; a None permission throws before anything is sent.
  /// </summary>
  [DorveTo.Core.Common.Aspects.ExceptionHandling.OLD.ExceptionHandlingAspect]
  Task<ValidationMessage> IAccessPermissionValidator.ValidateAccess(
    string shareFolderLocalPath,
    AccessPermission accessPermission,
    string emailAddress)
  {
    return this.ShareFolderContentsInternalAsync(shareFolderLocalPath, accessPermission, emailAddress);
  }

  /// <summary>
  /// Despite its name, this removes sharing from the folder through UnshareFolderAsync.
  /// </summary>
  [DorveTo.Core.Common.Aspects.ExceptionHandling.OLD.ExceptionHandlingAspect]
  Task<ValidationMessage> IAccessPermissionValidator.ValidateName(
    string shareFolderLocalPath)
  {
    return this.ShareFolderAsPublicLinkInternalAsync(shareFolderLocalPath);
  }

  /// <summary>
  /// Checks access for the folder without an email address; unlike the three-argument path, None is
  /// passed through rather than rejected.
  /// </summary>
  [DorveTo.Core.Common.Aspects.ExceptionHandling.OLD.ExceptionHandlingAspect]
  Task<ValidationMessage> IAccessPermissionValidator.ValidateAccess(
    string shareFolderLocalPath,
    AccessPermission accessPermission)
  {
    return this.ShareFolderContentsInternalAsync(shareFolderLocalPath, accessPermission);
  }

  Task<IReadOnlyCollection<EnumValueDescription<AccessPermission>>> IAccessPermissionValidator.GetAccessPermissions()
  {
    // The list is built synchronously, so the task is already complete when it is returned.
    return Task.FromResult<IReadOnlyCollection<EnumValueDescription<AccessPermission>>>((IReadOnlyCollection<EnumValueDescription<AccessPermission>>) ProjectSharingService.GetAccessPermissionsInternal());
  }

  /// <summary>
  /// Maps an access rule to a member record. A user account gives its user name and email and stays
  /// unlocked, a named storage access gives its storage name and an empty owner and is locked, and
  /// any other rule leaves name and owner unset. Permission and the three flags are read from the
  /// rule in every case.
  /// </summary>
  private static MemberRecord GetItemAccessDetails(AccessRule access)
  {
    MemberRecord memberRecord = new MemberRecord();
    IUserAccount localMember1 = access as IUserAccount;
    if (localMember1 != null)
    {
      memberRecord.MemberName = localMember1.GetStorageUser().UserName;
      memberRecord.SetOwnerName(localMember1.GetStorageUser().EmailAddress);
      memberRecord.SetLocked(false);
    }
    else
    {
      NamedStorageAccess dropBoxLocalMember = access as NamedStorageAccess;
      if (dropBoxLocalMember != null)
      {
        memberRecord.MemberName = dropBoxLocalMember.GetStorageName();
        memberRecord.SetOwnerName(string.Empty);
        memberRecord.SetLocked(true);
      }
    }
    memberRecord.SetPermission(access.GetAccessPermission());
    memberRecord.SetVisible(access.CanRevokeSharedAccess());
    memberRecord.SetEditable(access.CanAllowModify());
    memberRecord.SetRecursive(access.CanRevokeAccess());
    return memberRecord;
  }

  /// <summary>
  /// Adds one entry for every AccessPermission value but None, which grants nothing, in
  /// declaration order. The single visitor is reused, so its Result has to be read straight after
  /// each Visit.
  /// </summary>
  private static IReadOnlyCollection<EnumValueDescription<AccessPermission>> GetAccessPermissionsInternal()
  {
    List<EnumValueDescription<AccessPermission>> permissionsInternal = new List<EnumValueDescription<AccessPermission>>();
    GetDescriptionAccessPermissionVisitor permissionVisitor = new GetDescriptionAccessPermissionVisitor();
    foreach (AccessPermission accessPermission in Enum.GetValues(typeof (AccessPermission)).Cast<AccessPermission>().Where(permission => permission != AccessPermission.None))
    {
      permissionVisitor.Visit(accessPermission);
      permissionsInternal.Add(new EnumValueDescription<AccessPermission>(accessPermission, permissionVisitor.Result));
    }
    return (IReadOnlyCollection<EnumValueDescription<AccessPermission>>) permissionsInternal;
  }

  private async Task<ValidationMessage> ShareFolderContentsInternalAsync(
    string shareFolderLocalPath,
    AccessPermission accessPermission,
    string emailAddress)
  {
    ProjectSharingService shareFolderManager = this;
    ProjectStorageInfo projectStorageInfo = shareFolderManager._projectStorageObject.GetStorageInfo();
    // Local folder that holds the project file, e.g. C:\Projects\Demo\demo.proj gives
    // C:\Projects\Demo; both callbacks inspect this folder, not shareFolderLocalPath.
    string ownerFolder = Path.GetDirectoryName(projectStorageInfo.LocalFileFullName);
    if (accessPermission == AccessPermission.None)
      throw new Exception("Not able to get project owner folder '" + shareFolderLocalPath + "'. Unable to continue with share folder " + ownerFolder + ".");
    // The sources are read once into a list so that both callbacks work on the same snapshot.
    List<IInputStatus> filesToCopy = shareFolderManager._undoRedoManagerService.GetSources().ToList<IInputStatus>();
    // The callbacks are passed unrun, so nothing on disk is checked or copied unless the service
    // invokes them.
    return await shareFolderManager._dropBoxWebRequestService.ValidateAccountAsync(ProjectStorageTypeConverter.ConvertToDropboxAccountType(projectStorageInfo.ProjectStorageType), Path.GetDirectoryName(projectStorageInfo.StorageFileRelativeToRootName), shareFolderLocalPath, accessPermission, emailAddress, new List<Func<Task<bool>>>()
    {
      () => shareFolderManager.ConfirmProceedAsync(ownerFolder, filesToCopy),
      () => shareFolderManager.ConfirmFilesAndProceedAsync(ownerFolder, filesToCopy)
    });
  }

  private async Task<ValidationMessage> ShareFolderAsPublicLinkInternalAsync(
    string shareFolderLocalPath)
  {
    ProjectSharingService localShareFolderManager = this;
    ProjectStorageInfo projectStorageInfo = localShareFolderManager._projectStorageObject.GetStorageInfo();
    try
    {
      // Remote folder is the directory of the root-relative storage name, e.g. Team\Demo\demo.proj
      // gives Team\Demo.
      await localShareFolderManager._dropBoxWebRequestService.UnshareFolderAsync(ProjectStorageTypeConverter.ConvertToDropboxAccountType(projectStorageInfo.ProjectStorageType), Path.GetDirectoryName(projectStorageInfo.StorageFileRelativeToRootName), shareFolderLocalPath);
      return (ValidationMessage) null;
    }
    catch (Exception ex)
    {
      ExceptionReporter.LogError(new Exception(string.Format("Failed to share folder '{0}' Reason:{1}", (object) projectStorageInfo.StorageFileRelativeToRootName, (object) projectStorageInfo.ProjectStorageType, (object) ex.Message), ex), false);
      return ValidationMessage.CreateWarningMessage(MessageResources.ShareProject_PermissionError);
    }
  }

  /// <summary>
  /// Returns true when the folder holds only project-related files, or when the user accepts the
  /// listed extra items.
  /// </summary>
  private async Task<bool> ConfirmProceedAsync(
    string shareFolderLocalPath,
    IReadOnlyCollection<IInputStatus> filesToCopy)
  {
    ProjectSharingService shareFolderManager = this;
    // Every top-level subfolder counts as unrelated; only files are compared against the expected
    // set.
    List<string> list1 = Directory.GetDirectories(shareFolderLocalPath, "*.*", SearchOption.TopDirectoryOnly).Select<string, string>((Func<string, string>) (d => new DirectoryInfo(d).Name)).ToList<string>();
    string[] files = Directory.GetFiles(shareFolderLocalPath, "*.*", SearchOption.TopDirectoryOnly);
    string projectLocation = shareFolderManager._projectStorageObject.GetLocation();
    string str1 = shareFolderManager._projectStorageObject.GetDisplayName();
    string path2 = Path.Combine(shareFolderManager._projectStorageObject.GetFileName(), StringResolver.ResolveString(-1973045094));
    // Files under the project location that the product recognises as its own are treated as
    // expected.
    List<string> list2 = ((IEnumerable<string>) files).Where<string>((Func<string, bool>) (f => f.StartsWith(projectLocation, StringComparison.OrdinalIgnoreCase) && ProductSettings.IsProductFile(f))).ToList<string>();
    List<string> list3 = new List<string>()
    {
      projectLocation,
      str1,
      path2
    };
    list3.AddRange(filesToCopy.Select<IInputStatus, string>((Func<IInputStatus, string>) (f => f.GetValidatedFile().GetText())));
    list3.AddRange((IEnumerable<string>) list2);
    // Expected entries match only when they equal the full path string GetFiles returns, ignoring
    // case. For a folder with demo.proj, notes.txt and a subfolder Images where only demo.proj is
    // expected, the list becomes Images, notes.txt.
    List<string> list4 = ((IEnumerable<string>) files).Except<string>((IEnumerable<string>) list3, (IEqualityComparer<string>) StringComparer.CurrentCultureIgnoreCase).Select<string, string>(new Func<string, string>(Path.GetFileName)).ToList<string>();
    List<string> list5 = list1.Concat<string>((IEnumerable<string>) list4).ToList<string>();
    if ((list5 != null ? (list5.Any<string>() ? 1 : 0) : 0) != 0)
    {
      string str2 = string.Format(MessageResources.ShareFolder_UnrelatedFilesWarning, (object) Environment.NewLine, (object) ProjectSharingService.GetFormattedFileList((IEnumerable<string>) list5));
      if (!await shareFolderManager._confirmDialogService.ExistsAsync(str2, MessageResources.ShareFolder_UnrelatedFilesCaption))
        return false;
    }
    return true;
  }

  /// <summary>
  /// Returns false if the user declines the warning, and in that case copies nothing; with no files
  /// to copy, no dialog is shown and the result is true.
  /// </summary>
  private async Task<bool> ConfirmFilesAndProceedAsync(
    string shareFolderLocalPath,
    IEnumerable<IInputStatus> filesToCopy)
  {
    ProjectSharingService shareFolderManager = this;
    IDictionary<IInputStatus, string> projectToLocalMap = ProjectSharingService.BuildProjectToLocalMap(shareFolderLocalPath, filesToCopy);
    // Only file names are shown to the user, not the full source paths.
    List<string> listItems = projectToLocalMap.Keys.Select<IInputStatus, string>((Func<IInputStatus, string>) (ftop => Path.GetFileName(ftop.GetValidatedFile().GetText()))).ToList<string>();
    if ((listItems != null ? (listItems.Any<string>() ? 1 : 0) : 0) != 0)
    {
      string str = string.Format(MessageResources.ShareFolder_FilesOutsideFolderWarning, (object) Environment.NewLine, (object) ProjectSharingService.GetFormattedFileList((IEnumerable<string>) listItems));
      if (!await shareFolderManager._confirmDialogService.ExistsAsync(str, MessageResources.ShareFolder_FilesOutsideFolderCaption))
        return false;
    }
    foreach (KeyValuePair<IInputStatus, string> keyValuePair in (IEnumerable<KeyValuePair<IInputStatus, string>>) projectToLocalMap)
    {
      // Copy comes before repointing, so a source is pointed at its new path only once the copy
      // exists; an exception stops the loop and leaves earlier copies in place.
      File.Copy(keyValuePair.Key.GetValidatedFile().GetText(), keyValuePair.Value);
      // The new TextFlag keeps the original file's flag and changes only its path.
      shareFolderManager._presentationModeEventChannel.SetStyleSource(keyValuePair.Key, new TextFlag(keyValuePair.Value, keyValuePair.Key.GetValidatedFile().GetFlag()));
    }
    return true;
  }

  private async Task<ValidationMessage> ShareFolderContentsInternalAsync(
    string shareFolderLocalPath,
    AccessPermission accessPermission)
  {
    ProjectSharingService shareFolderManager = this;
    ProjectStorageInfo projectStorageInfo = shareFolderManager._projectStorageObject.GetStorageInfo();
    try
    {
      await shareFolderManager._dropBoxWebRequestService.CheckAccessAsync(ProjectStorageTypeConverter.ConvertToDropboxAccountType(projectStorageInfo.ProjectStorageType), Path.GetDirectoryName(projectStorageInfo.StorageFileRelativeToRootName), shareFolderLocalPath, accessPermission);
      return (ValidationMessage) null;
    }
    catch (Exception ex)
    {
      // Any failure from the access check is logged and becomes a warning instead of propagating.
      ExceptionReporter.LogError(new Exception(string.Format("Failed to share folder '{0}' in project location '{1}'. Reason {2}", (object) projectStorageInfo.StorageFileRelativeToRootName, (object) projectStorageInfo.ProjectStorageType, (object) ex.Message), ex), false);
      return ValidationMessage.CreateWarningMessage(MessageResources.ShareProject_PermissionError);
    }
  }

  /// <summary>
  /// Wraps each entry as a newline, the name, then two newlines; ["a","b"] gives "\na\n\n\nb\n\n"
  /// and an empty input gives an empty string.
  /// </summary>
  private static string GetFormattedFileList(
    IEnumerable<string> filePaths)
  {
    return string.Join("", filePaths.Select<string, string>((Func<string, string>) (shareFile => "\n" + shareFile + "\n\n")));
  }

  /// <summary>
  /// Maps each source to the path it would have in localPath, e.g. D:\Data\a.csv with C:\Share
  /// gives C:\Share\a.csv.
  /// </summary>
  private static IDictionary<IInputStatus, string> BuildProjectToLocalMap(
    string localPath,
    IEnumerable<IInputStatus> filesToCopy)
  {
    Dictionary<IInputStatus, string> projectToLocalMap = new Dictionary<IInputStatus, string>();
    foreach (IInputStatus file in filesToCopy)
    {
      string withoutDirectory = Path.GetFileName(file.GetValidatedFile().GetText());
      string path2 = Path.Combine(localPath, withoutDirectory);
      // A file with the same name already in the folder is taken as present, so that source is
      // neither listed nor copied.
      if (!File.Exists(path2))
        projectToLocalMap.Add(file, path2);
    }
    return (IDictionary<IInputStatus, string>) projectToLocalMap;
  }
}
