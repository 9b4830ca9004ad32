/*
 * Turns drives, directories and files into list items for the open-project backstage, and switches
 * the path browser's sub-view and storage type as tabs are selected. Each converter fills a
 * PathListViewItem together with a PathStorageInfo. For the two Dropbox storage types, the path is
 * made relative to the root recorded by the matching Set…DropboxProjectBrowseDirectory method and
 * shown behind that root's folder-name prefix. Tab handlers set
 * ActivePathNavigationProjectStorageType and pass the tab's stored browse directory to
 * SetSelectablePathsForSelectedDirectory; later picks and new folders are converted with that
 * active type. Opening a file or a recent project clears CanOpenProjectFileFlag, closes the
 * backstage, and sets the flag again once OpenFromStorage completes.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.Backstage;
using PostSharp.Patterns.Model;
using DorveTo.Core.WPF.ViewModel.Highlight;

// ReSharper disable ExplicitCallerInfoArgument

namespace DorveTo.Core.WPF.ViewModel.ViewModel.Backstage
{
    internal partial class OpenProjectViewModel : CloudStorageConnectionViewModelBase
    {
        /// <summary>
        /// Only drives reporting IsReady are listed, so a drive with no medium is left out. ToList
        /// materialises the query so the drives are read once here rather than on every enumeration
        /// of the result.
        /// </summary>
        private static IEnumerable<PathListViewItem> GetSelectableDrivePaths()
        {
            var selectableItems = DriveInfo.GetDrives().Where(drive => drive.IsReady).Select(ConvertDriveToPathListViewItem);

            return selectableItems.ToList();
        }

        /// <summary>
        /// The short name is the label followed by the display form of the drive name in
        /// parentheses. With label Data and drive D:\ it is "Data (" + GetDisplayPath("D:\") + ")".
        /// </summary>
        private static PathListViewItem ConvertDriveToPathListViewItem(DriveInfo drive)
        {
            // Stays empty if reading the label throws, so the short name then begins with " (".
            var label = string.Empty;

            try
            {
                // Network drives get a fixed localized text instead of their own volume label.
                if (drive.DriveType == DriveType.Network)
                {
                    label = StringResources.NetworkDrive;
                }
                else
                {
                    label = drive.VolumeLabel;
                }
            }
            catch (Exception)
            {
                // some drives such as CD fail but we don't need to do anything about it
            }

            var shortName = label + @" (" + PathHelper.GetDisplayPath(drive.Name) + @")";
            // The display name keeps the raw drive name, while both storage paths hold the root
            // directory's full name and the empty storage root marks the item as local.
            var displayName = drive.Name;

            var listViewItem = new PathListViewItem
            {
                LastOpened = null,
                PathShortName = new SearchHighlightTextViewModel(shortName),
                PathDisplayName = displayName,
                PathImageSourceUri = ResourceFacade.GetImageSourceUri(@"folder-16.png"),
                DisplayNameImageSourceUri = null,

                PathStorageInfo = new PathStorageInfo
                {
                    LocalPathFullName = drive.RootDirectory.FullName,
                    PathRelativeToStorageRootName = drive.RootDirectory.FullName,
                    StorageRootDirectoryFullName = string.Empty,
                    ProjectStorageType = ProjectStorageType.Local,
                    IsDirectory = true
                }
            };

            return listViewItem;
        }
        /// <summary>
        /// For local storage, the display text, the relative name and the local path are all the
        /// full path, and the storage root is empty. For a Dropbox type, this reads the matching
        /// account's browse storage info, so the corresponding Set…DropboxProjectBrowseDirectory
        /// call must have given it a non-null value beforehand.
        /// </summary>
        private PathListViewItem ConvertDirectoryToPathListViewItem(string directoryFullName, ProjectStorageType projectStorageType)
        {
            var dropboxIcon = projectStorageType == ProjectStorageType.DropboxTeam || projectStorageType == ProjectStorageType.DropboxPersonal ? ResourceFacade.GetImageSourceUri(@"dropbox-icon-16.png") : null;

            string pathRelativeToStorageRootName = directoryFullName;
            var storageRootFullName = string.Empty;
            var pathDescoration = directoryFullName;

            // The two Dropbox branches exclude each other; any other storage type keeps the full
            // path for both display and relative name.
            if (projectStorageType == ProjectStorageType.DropboxTeam)
            {
                var teamRelative = LocalDropboxPathHelper.GetDropboxRelativeToRootPathForLocalPathForDisplay(TeamDropboxProjectBrowseDirectoryStorageInfo.StorageRootDirectoryFullName, directoryFullName);
                // The prefix is joined directly to the relative text with no separator added here,
                // so the helper's output decides how the two read together.
                pathDescoration = TeamDropboxProjectLocationPrefix + teamRelative;
                pathRelativeToStorageRootName = teamRelative;
                storageRootFullName = TeamDropboxProjectBrowseDirectoryStorageInfo.StorageRootDirectoryFullName;
            }

            if (projectStorageType == ProjectStorageType.DropboxPersonal)
            {
                var personalRelative = LocalDropboxPathHelper.GetDropboxRelativeToRootPathForLocalPathForDisplay(PersonalDropboxProjectBrowseDirectoryStorageInfo.StorageRootDirectoryFullName, directoryFullName);
                pathDescoration = PersonalDropboxProjectLocationPrefix + personalRelative;
                pathRelativeToStorageRootName = personalRelative;
                storageRootFullName = PersonalDropboxProjectBrowseDirectoryStorageInfo.StorageRootDirectoryFullName;
            }

            var listViewItem = new PathListViewItem
            {
                LastOpened = null,
                PathShortName = new SearchHighlightTextViewModel(Path.GetFileName(directoryFullName)),
                PathDisplayName = pathDescoration,
                PathImageSourceUri = ResourceFacade.GetImageSourceUri(@"folder-16.png"),
                DisplayNameImageSourceUri = dropboxIcon,

                PathStorageInfo = new PathStorageInfo
                {
                    LocalPathFullName = directoryFullName,
                    PathRelativeToStorageRootName = pathRelativeToStorageRootName,
                    StorageRootDirectoryFullName = storageRootFullName,
                    ProjectStorageType = projectStorageType,
                    IsDirectory = true
                }
            };

            return listViewItem;
        }
        /// <summary>
        /// Uses the same path mapping as the directory converter and differs only in the document
        /// icon and in IsDirectory being false, so a change to path handling belongs in both
        /// methods.
        /// </summary>
        private PathListViewItem ConvertFileToPathListViewItem(string fileFullName, ProjectStorageType projectStorageType)
        {
            var dropboxIcon = projectStorageType == ProjectStorageType.DropboxTeam || projectStorageType == ProjectStorageType.DropboxPersonal ? ResourceFacade.GetImageSourceUri(@"dropbox-icon-16.png") : null;

            string pathRelativeToStorageRootName = fileFullName;
            var storageRootFullName = string.Empty;
            var pathDescoration = fileFullName;

            if (projectStorageType == ProjectStorageType.DropboxTeam)
            {
                var teamRelative = LocalDropboxPathHelper.GetDropboxRelativeToRootPathForLocalPathForDisplay(TeamDropboxProjectBrowseDirectoryStorageInfo.StorageRootDirectoryFullName, fileFullName);
                pathDescoration = TeamDropboxProjectLocationPrefix + teamRelative;
                pathRelativeToStorageRootName = teamRelative;
                storageRootFullName = TeamDropboxProjectBrowseDirectoryStorageInfo.StorageRootDirectoryFullName;
            }

            if (projectStorageType == ProjectStorageType.DropboxPersonal)
            {
                var personalRelative = LocalDropboxPathHelper.GetDropboxRelativeToRootPathForLocalPathForDisplay(PersonalDropboxProjectBrowseDirectoryStorageInfo.StorageRootDirectoryFullName, fileFullName);
                pathDescoration = PersonalDropboxProjectLocationPrefix + personalRelative;
                pathRelativeToStorageRootName = personalRelative;
                storageRootFullName = PersonalDropboxProjectBrowseDirectoryStorageInfo.StorageRootDirectoryFullName;
            }

            var listViewItem = new PathListViewItem
            {
                LastOpened = null,
                PathShortName = new SearchHighlightTextViewModel(Path.GetFileName(fileFullName)),
                PathDisplayName = pathDescoration,
                PathImageSourceUri = ResourceFacade.GetImageSourceUri(@"document-16.png"),
                DisplayNameImageSourceUri = dropboxIcon,

                PathStorageInfo = new PathStorageInfo
                {
                    LocalPathFullName = fileFullName,
                    PathRelativeToStorageRootName = pathRelativeToStorageRootName,
                    StorageRootDirectoryFullName = storageRootFullName,
                    ProjectStorageType = projectStorageType,
                    IsDirectory = false
                }
            };

            return listViewItem;
        }


        /// <summary>
        /// Holds the root that NavigateToParentBreadcrumbPath will not climb above; it is emptied
        /// when the drive list is shown.
        /// </summary>
        [SafeForDependencyAnalysis] public string SelectedBreadcrumbRootPath { get; private set; }

        /// <summary>
        /// Holds the current breadcrumb directory; an empty value stands for the drive-list level.
        /// </summary>
        [SafeForDependencyAnalysis] public string SelectedBreadcrumbPath { get; private set; }


        /// <summary>
        /// Holds the last folder name of the team Dropbox root, used as the display prefix, or null
        /// when no team directory or root is known.
        /// </summary>
        public string TeamDropboxProjectLocationPrefix { get; private set; }

        public string PersonalDropboxProjectLocationPrefix { get; private set; }

        [SafeForDependencyAnalysis] public string StorageRootImageSourceUri { get; private set; }

        /// <summary>
        /// Returns true when no tab other than the given one is selected. The connections tab is
        /// left out of the check, so its selection never keeps the path view shown.
        /// </summary>
        private bool IsNoOtherOpenProjectNavigationTabMenuItemSelected(TabMenuListItem tabMenuItem)
        {
            return !_allCreatedTabMenuListItems.Where(item => item != tabMenuItem).Where(item => item != _connectionsTabMenuItem).Any(item => item.IsSelected);
        }

        /// <summary>
        /// Rebuilds AllRecentProjects here and in SetDropboxProjectInfos, because that list merges
        /// local and Dropbox recents and must follow either source.
        /// </summary>
        private void SetRecentLocalProjectInfos(IReadOnlyList<ProjectInfo> recentLocalProjectInfos)
        {
            RecentLocalProjectInfos = recentLocalProjectInfos;
            AllRecentProjects = CreateRecentProjectListViewModel();
        }

        private void SetDropboxProjectInfos(OpenableDropboxProjectsDto dropboxProjectDto)
        {
            RecentDropboxProjectInfos = dropboxProjectDto.RecentDropboxProjects;
            SharedWithMeProjectInfos = dropboxProjectDto.SharedWithMeProjects;
            AllRecentProjects = CreateRecentProjectListViewModel();
            SharedWithMeProjects = CreateSharedWithMeProjectListViewModel();
        }

        /// <summary>
        /// Local storage has no storage root, so the relative name is the full directory path
        /// itself.
        /// </summary>
        private void SetLocalProjectBrowseDirectory(string localProjectDirectoryFullName)
        {
            LocalProjectBrowseDirectoryStorageInfo = new PathStorageInfo
            {
                LocalPathFullName = localProjectDirectoryFullName,
                StorageRootDirectoryFullName = string.Empty,
                ProjectStorageType = ProjectStorageType.Local,
                PathRelativeToStorageRootName = localProjectDirectoryFullName,
                IsDirectory = true
            };
        }

        private void SetTeamDropboxProjectBrowseDirectory(DropboxDirectoryInfo teamDropboxDirInfo)
        {
            // A null directory info leaves the team browse location null, and
            // OnTeamDropboxTabSelected passes it on as is.
            TeamDropboxProjectBrowseDirectoryStorageInfo = teamDropboxDirInfo == null ? null : new PathStorageInfo
            {
                LocalPathFullName = teamDropboxDirInfo.DropboxDirectoryFullName,
                StorageRootDirectoryFullName = teamDropboxDirInfo.DropboxRootDirectoryFullName,
                ProjectStorageType = ProjectStorageType.DropboxTeam,
                PathRelativeToStorageRootName = teamDropboxDirInfo.DropboxDirectoryRelativeToRootName,
                IsDirectory = true
            };

            // Trailing separators are trimmed because Path.GetFileName returns an empty string for
            // a path ending in one. For example, D:\Sync\TeamRoot\ gives TeamRoot.
            TeamDropboxProjectLocationPrefix = teamDropboxDirInfo == null || teamDropboxDirInfo.DropboxRootDirectoryFullName == null
                ? null
                : Path.GetFileName(teamDropboxDirInfo.DropboxRootDirectoryFullName.TrimEnd(new [] { '\\', '/' }));
        }

        private void SetPersonalDropboxProjectBrowseDirectory(DropboxDirectoryInfo personalDropboxDirInfo)
        {
            PersonalDropboxProjectBrowseDirectoryStorageInfo = personalDropboxDirInfo == null ? null : new PathStorageInfo
            {
                LocalPathFullName = personalDropboxDirInfo.DropboxDirectoryFullName,
                StorageRootDirectoryFullName = personalDropboxDirInfo.DropboxRootDirectoryFullName,
                ProjectStorageType = ProjectStorageType.DropboxPersonal,
                PathRelativeToStorageRootName = personalDropboxDirInfo.DropboxDirectoryRelativeToRootName,
                IsDirectory = true
            };

            // The personal prefix follows the same rule and is null when either the info or its
            // root is null.
            PersonalDropboxProjectLocationPrefix = personalDropboxDirInfo == null || personalDropboxDirInfo.DropboxRootDirectoryFullName == null
                ? null
                : Path.GetFileName(personalDropboxDirInfo.DropboxRootDirectoryFullName.TrimEnd(new [] { '\\', '/' }));
        }

        private void SetCurrentFolderIsDefault(bool currentIsDefault)
        {
            _currentFolderIsDefault = currentIsDefault;
        }
        private void OpenProject2(ProjectInfo projectInfo)
        {
            // A cleared flag means an open is already running, so a second request, such as a
            // double click, does nothing.
            if (!CanOpenProjectFileFlag)
            {
                return;
            }

            CanOpenProjectFileFlag.SetState(false);

            // The open runs only after the backstage has closed, through the callback; the flag is
            // set again when the open ends.
            CloseBackstageAndDo(async () =>
            {
                await _projectFeatureService.OpenFromStorage(Convert(projectInfo));
                // The flag is set only after OpenFromStorage completes without throwing; an
                // exception leaves it cleared.
                CanOpenProjectFileFlag.SetState(true);
            });
        }
        /// <summary>
        /// Ignores the project and depends only on whether the app is licensed and not busy;
        /// CanNavigatePath uses the same rule.
        /// </summary>
        private bool CanOpenProject(ProjectInfo projectInfo)
        {
            return IsAppLicensedNonBusy;
        }

        private void SetAllRecentProjectsSubViewVisible(bool isSelected)
        {
            IsAllRecentProjectsSubViewVisible = isSelected;
        }

        /// <summary>
        /// Both showing and hiding this view call ResetProjectAsync, and the call is not awaited.
        /// </summary>
        private void SetSharedWithMeSubViewVisible(bool isSelected)
        {
            IsSharedWithMeProjectsSubViewVisible = isSelected;
            _projectFeatureService.ResetProjectAsync();
        }

        /// <summary>
        /// Selecting the tab shows the path view. Deselecting it hides the view only when no other
        /// browsing tab is selected, so a deselect does not hide the view that another selected tab
        /// still needs.
        /// </summary>
        private void OnTeamDropboxTabSelected(bool isSelected)
        {
            if (isSelected || IsNoOtherOpenProjectNavigationTabMenuItemSelected(_teamDropboxTabMenuItem))
            {
                IsPathNavigationSubViewVisible = isSelected;
            }

            if (isSelected)
            {
                ActivePathNavigationProjectStorageType = ProjectStorageType.DropboxTeam;

                // Passes the stored team browse directory, which is null if
                // SetTeamDropboxProjectBrowseDirectory received null.
                SetSelectablePathsForSelectedDirectory(TeamDropboxProjectBrowseDirectoryStorageInfo);
            }
        }

        private void OnPersonalDropboxTabSelected(bool isSelected)
        {
            if (isSelected || IsNoOtherOpenProjectNavigationTabMenuItemSelected(_personalDropboxTabMenuItem))
            {
                IsPathNavigationSubViewVisible = isSelected;
            }

            if (isSelected)
            {
                ActivePathNavigationProjectStorageType = ProjectStorageType.DropboxPersonal;

                SetSelectablePathsForSelectedDirectory(PersonalDropboxProjectBrowseDirectoryStorageInfo);
            }
        }
        private void SetConnectionsSubViewVisible(bool isSelected)
        {
            IsConnectionsSubViewVisible = isSelected;
        }

        /// <summary>
        /// Follows the same show and hide rule as the Dropbox tabs, but browses the local directory
        /// with the Local storage type.
        /// </summary>
        private void OnThisPcTabSelected(bool isSelected)
        {
            if (isSelected || IsNoOtherOpenProjectNavigationTabMenuItemSelected(_thisPcTabMenuItem))
            {
                IsPathNavigationSubViewVisible = isSelected;
            }

            if (isSelected)
            {
                ActivePathNavigationProjectStorageType = ProjectStorageType.Local;

                SetSelectablePathsForSelectedDirectory(LocalProjectBrowseDirectoryStorageInfo);
            }
        }

        /// <summary>
        /// Selecting a directory re-lists its contents in place; only a file leads to opening a
        /// project.
        /// </summary>
        private void OpenPathStorageItem(PathStorageInfo pathInfo)
        {
            if (pathInfo.IsDirectory)
            {
                SetSelectablePathsForSelectedDirectory(pathInfo);
                return;
            }

            // The relative name is the full path for local items and the root-relative path for
            // Dropbox items, as the converters set it.
            var projectStorageInfo = new ProjectStorageInfo(pathInfo.LocalPathFullName, pathInfo.PathRelativeToStorageRootName, pathInfo.ProjectStorageType);

            // The storage info is built before this check, but nothing is opened unless the flag
            // is still set; the flag is then cleared to block a repeated open until the open ends.
            if (!CanOpenProjectFileFlag)
            {
                return;
            }

            CanOpenProjectFileFlag.SetState(false);

            CloseBackstageAndDo(async () =>
            {
                await _projectFeatureService.OpenFromStorage(projectStorageInfo);
                CanOpenProjectFileFlag.SetState(true);
            });
        }
        private bool CanNavigatePath(PathStorageInfo pathInfo)
        {
            return IsAppLicensedNonBusy;
        }

        private void OnPathPicked(string pickedPath)
        {
            // A non-empty pick is treated as a directory of the active storage type. An empty pick
            // returns to the drive list with a blank local location and no breadcrumb.
            if (!string.IsNullOrEmpty(pickedPath))
            {
                var folderItem = ConvertDirectoryToPathListViewItem(pickedPath, ActivePathNavigationProjectStorageType);
                SetSelectablePathsForSelectedDirectory(folderItem.PathStorageInfo);
            }
            else
            {
                SelectablePathItems = new PathListViewModel(GetSelectableDrivePaths());

                // An empty local path marks the drive-list level; because SelectedBreadcrumbPath
                // is cleared too, NavigateToParentBreadcrumbPath then returns at once.
                ProjectLocationStorageInfo = new PathStorageInfo
                {
                    PathRelativeToStorageRootName = string.Empty,
                    ProjectStorageType = ProjectStorageType.Local,
                    StorageRootDirectoryFullName = string.Empty,
                    LocalPathFullName = string.Empty,
                    IsDirectory = true
                };
                SelectedBreadcrumbPath = string.Empty;
                SelectedBreadcrumbRootPath = string.Empty;
            }
        }

        /// <summary>
        /// Climbs one level only if no root is set or the parent still starts with the root,
        /// compared ignoring case. With root D:\Sync\Team, the folder D:\Sync\Team\A moves up to
        /// D:\Sync\Team, but from D:\Sync\Team the parent D:\Sync fails the check and nothing
        /// happens. A drive root has no parent, so an empty string is passed on.
        /// </summary>
        private void NavigateToParentBreadcrumbPath()
        {
            if (string.IsNullOrEmpty(SelectedBreadcrumbPath))
            {
                return;
            }
            var selectedDirectoryInfo = new DirectoryInfo(SelectedBreadcrumbPath);
            var parent = selectedDirectoryInfo.Parent?.FullName ?? string.Empty;

            if (string.IsNullOrEmpty(SelectedBreadcrumbRootPath) || parent.StartsWith(SelectedBreadcrumbRootPath, StringComparison.CurrentCultureIgnoreCase))
            {
                PickBreadcrumbCommand.Execute(parent);
            }
        }

        /// <summary>
        /// Works only inside a directory; the new folder becomes the current directory.
        /// Directory.CreateDirectory does not throw for an existing folder, so a duplicate name
        /// opens that folder. Any exception from creating or listing is caught, and the listing
        /// stays as it was.
        /// </summary>
        private void CreateFolder(string newFolderName)
        {
            if (!string.IsNullOrEmpty(SelectedBreadcrumbPath))
            {
                var newFolderFullName = Path.Combine(SelectedBreadcrumbPath, newFolderName);
                try
                {
                    Directory.CreateDirectory(newFolderFullName);

                    var folderItem = ConvertDirectoryToPathListViewItem(newFolderFullName, ActivePathNavigationProjectStorageType);
                    SetSelectablePathsForSelectedDirectory(folderItem.PathStorageInfo);
                }
                catch (Exception)
                {
                }
            }
        }

        private void OpenProjectLocation()
        {
            // Local locations are navigated by full path. Dropbox locations switch the account and
            // pass the root-relative path. Any other storage type throws
            // ArgumentOutOfRangeException.
            switch (ProjectLocationStorageInfo.ProjectStorageType)
            {
                case ProjectStorageType.Local:
                    _projectBrowseDirectoryFeatureService.NavigateAsync(ProjectLocationStorageInfo.LocalPathFullName);
                    break;

                case ProjectStorageType.DropboxPersonal:
                    _projectBrowseDirectoryFeatureService.SetAccount(DropboxAccountType.Personal, ProjectLocationStorageInfo.PathRelativeToStorageRootName);
                    break;

                case ProjectStorageType.DropboxTeam:
                    _projectBrowseDirectoryFeatureService.SetAccount(DropboxAccountType.Team, ProjectLocationStorageInfo.PathRelativeToStorageRootName);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private ProjectListViewModel CreateRecentProjectListViewModel()
        {
            return new ProjectListViewModel(GetAllRecentProjectInfos().Select(ConvertProjectInfoToProjectsListItem)); 
        }

        private ProjectListViewModel CreateSharedWithMeProjectListViewModel()
        {
            // Only the shared-with-me infos go into this list; they are not merged with the
            // recents.
            return new ProjectListViewModel(SharedWithMeProjectInfos.Select(ConvertProjectInfoToProjectsListItem));
        }

        private IReadOnlyList<ProjectInfo> GetAllRecentProjectInfos()
        {
            // Local recents come first in the concatenation and are then sorted newest first.
            // OrderByDescending is stable, so projects with equal LastOpened values keep their
            // local-before-Dropbox order. Both lists must be non-null when this runs.
            return RecentLocalProjectInfos.Concat(RecentDropboxProjectInfos).OrderByDescending(projectInfo => projectInfo.LastOpened).ToList();
        }
    }
}
