/*
 * Builds the backstage tab menu for creating a new project and keeps the chosen project location
 * in step with the selected tab. DoComposeTabMenu adds a team and a personal Dropbox tab only for
 * accounts that are present without an error, then the connections, this-PC and browse tabs.
 * Selecting a location tab sets ActiveProjectLocationStorageType, clears earlier warnings and
 * errors, and loads that storage's PathStorageInfo into the folder picker. SetLocalProjectLocation
 * and the two Dropbox setters build those PathStorageInfo values, while the picked-path,
 * breadcrumb and folder-creation handlers move the picker between directories. The validation
 * helpers read ProjectLocationStorageInfo and NewProjectName to produce the message shown on the
 * page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.Backstage;

namespace DorveTo.Vs.WPF.ViewModel.Backstage
{
    internal partial class NewProjectViewModel : CloudStorageConnectionViewModelBase
    {
        protected override void DoComposeTabMenu(ConnectedDropboxConnectionsPair connectedDropboxConnectionsPair)
        {
            // A team tab is added only for an account that is present and reports no Error, so a
            // null pair member skips the tab entirely.
            if (connectedDropboxConnectionsPair.TeamAccount != null && connectedDropboxConnectionsPair.TeamAccount.Error == null)
            {
                AddTabToMenu(_teamDropboxTabMenuItem, isSelected =>
                {
                    // Selecting the tab always shows the new-project subview, but deselecting it
                    // hides the subview only when no other tab is selected, so moving to a tab
                    // that is already selected does not hide it.
                    if (isSelected || IsNoOtherNewProjectTabMenuItemSelected(_teamDropboxTabMenuItem))
                    {
                        IsNewProjectSubViewVisible = isSelected;
                    }

                    if (!isSelected)
                    {
                        return;
                    }

                    // Clearing the three message properties before loading the folders keeps a
                    // warning or error from the previous location from carrying over to the newly
                    // selected storage.
                    ActiveProjectLocationStorageType = ProjectStorageType.DropboxTeam;
                    InvalidProjectLocationWarning = string.Empty;
                    InvalidProjectLocation = string.Empty;
                    NewProjectCreationError = string.Empty;
                    SetSelectableFoldersForSelectedDirectory(TeamDropboxProjectLocationStorageInfo);
                });
            }

            if (connectedDropboxConnectionsPair.PersonalAccount != null && connectedDropboxConnectionsPair.PersonalAccount.Error == null)
            {
                AddTabToMenu(_personalDropboxTabMenuItem, isSelected =>
                {
                    if (isSelected || IsNoOtherNewProjectTabMenuItemSelected(_personalDropboxTabMenuItem))
                    {
                        IsNewProjectSubViewVisible = isSelected;
                    }

                    if (!isSelected)
                    {
                        return;
                    }

                    ActiveProjectLocationStorageType = ProjectStorageType.DropboxPersonal;
                    InvalidProjectLocationWarning = string.Empty;
                    InvalidProjectLocation = string.Empty;
                    NewProjectCreationError = string.Empty;
                    SetSelectableFoldersForSelectedDirectory(PersonalDropboxProjectLocationStorageInfo);
                });
            }

            // The connections tab only toggles its own subview and leaves the location state and
            // messages untouched.
            AddTabToMenu(_connectionsTabMenuItem, isSelected => IsConnectionsSubViewVisible = isSelected);
            AddTabToMenu(_thisPcTabMenuItem, isSelected =>
            {
                if (isSelected || IsNoOtherNewProjectTabMenuItemSelected(_thisPcTabMenuItem))
                {
                    IsNewProjectSubViewVisible = isSelected;
                }

                if (!isSelected)
                {
                    return;
                }

                ActiveProjectLocationStorageType = ProjectStorageType.Local;
                InvalidProjectLocationWarning = string.Empty;
                InvalidProjectLocation = string.Empty;
                NewProjectCreationError = string.Empty;
                SetSelectableFoldersForSelectedDirectory(LocalProjectLocationStorageInfo);
            });

            AddTabToMenu(_browseTabMenuItem, isSelected =>
            {
            });
        }

        protected override void SetSubviewsInvisible()
        {
            IsNewProjectSubViewVisible = false;
            IsConnectionsSubViewVisible = false;
        }

        /// <summary>The menu as it is with no Dropbox account connected.</summary>
        protected override void ComposeTabMenuWithoutConnections()
        {
            // Reuses DoComposeTabMenu with a freshly created pair, so the Dropbox tabs appear only
            // if that pair carries an error-free account.
            DoComposeTabMenu(new ConnectedDropboxConnectionsPair());
        }

        /// <summary>With no connection error the page opens on a new project on this PC.</summary>
        protected override void SetSelectedMenuItemAtTabMenuInitialComposeWhenNoConnectionError()
        {
            _thisPcTabMenuItem.IsSelected = true;
        }

        /// <summary>
        /// Both checks must pass: a valid name with an empty or whitespace-only location is still
        /// rejected.
        /// </summary>
        private static bool IsNewProjectInputValid(string newProjectName, string newProjectLocation)
        {
            if (!IsValidProjectName(newProjectName))
            {
                return false;
            }

            return !string.IsNullOrWhiteSpace(newProjectLocation);
        }

        private static bool IsValidProjectName(string projectName)
        {
            if (string.IsNullOrWhiteSpace(projectName))
            {
                return false;
            }

            // Repeatedly strips the resolved suffix, compared ignoring case, so a name made only
            // of that suffix, once or several times over, counts as empty and is rejected. For a
            // suffix S, the name 'SS' shrinks to 'S' and then to '' and the method returns false,
            // while 'aS' shrinks to 'a' and passes.
            while (projectName.EndsWith(StringResolver.ResolveString(-1973050851), StringComparison.OrdinalIgnoreCase))
            {
                projectName = projectName.Substring(0, projectName.Length - StringResolver.ResolveString(-1973050851).Length);
            }

            return !string.IsNullOrWhiteSpace(projectName);
        }

        /// <summary>
        /// Full local path of the selected location, checked by GetNewProjectValidationMessage for
        /// path validity; null when no location is set.
        /// </summary>
        private string GetNewProjectLocationDirectoryFullName() =>
            ProjectLocationStorageInfo?.LocalPathFullName;

        /// <summary>
        /// Path relative to the storage root, checked for invalid characters and compared with
        /// InvalidProjectLocation; null when no location is set.
        /// </summary>
        private string GetNewProjectLocationForValidation() =>
            ProjectLocationStorageInfo?.PathRelativeToStorageRootName;

        private string GetDropboxRootDirectory()
        {
            // Only the Dropbox storage types have a root here: Local throws, an unknown type
            // throws ArgumentOutOfRangeException, and a Dropbox type without directory info yields
            // null.
            switch (ActiveProjectLocationStorageType)
            {
                case ProjectStorageType.Local:
                    throw new Exception(StringResolver.ResolveString(-1973098478));

                case ProjectStorageType.DropboxTeam:
                    return TeamDropboxNewProjectLocationDirectoryInfo?.DropboxRootDirectoryFullName;

                case ProjectStorageType.DropboxPersonal:
                    return PersonalDropboxNewProjectLocationDirectoryInfo?.DropboxRootDirectoryFullName;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool IsNoOtherNewProjectTabMenuItemSelected(TabMenuListItem tabMenuItem)
        {
            // Compares by reference so that exactly the passed tab is excluded; any other selected
            // item among all created tabs makes the result false.
            var otherSelectedNewProjectTabMenuItems = _allCreatedTabMenuListItems
                .Where(item => !ReferenceEquals(item, tabMenuItem))
                .Where(item => item.IsSelected);
            return !otherSelectedNewProjectTabMenuItems.Any(item => item.IsSelected);
        }

        private void UpdateSortedProjectTemplates(IReadOnlyList<Tuple<Guid, string>> sortedProjectTemplates)
        {
            // The active id is saved before the list is replaced, then a fresh Guid is assigned
            // before the restore, so the restoring assignment is always a change of value even
            // when the id itself stays the same.
            var activeId = ActiveProjectTemplateId;
            SortedProjectTemplates = sortedProjectTemplates;
            ActiveProjectTemplateId = Guid.NewGuid();
            ActiveProjectTemplateId = activeId;
        }

        private void SetLocalProjectLocation(string localProjectDirectory)
        {
            // Local storage has no separate root, so the relative path is the full directory
            // itself and the root is left empty.
            LocalProjectLocationStorageInfo = new PathStorageInfo
            {
                LocalPathFullName = localProjectDirectory,
                StorageRootDirectoryFullName = string.Empty,
                ProjectStorageType = ProjectStorageType.Local,
                PathRelativeToStorageRootName = localProjectDirectory,
                IsDirectory = true
            };
        }

        private void SetTeamDropboxProjectDirectory(DropboxDirectoryInfo teamDropboxProjectDirectoryInfo)
        {
            TeamDropboxNewProjectLocationDirectoryInfo = teamDropboxProjectDirectoryInfo;
            // Each derived value is null when its source is null, so clearing the directory info
            // clears the display path, prefix and storage info together.
            RelativeProjectLocationForNewTeamDropboxProject = teamDropboxProjectDirectoryInfo?.DropboxDirectoryRelativeToRootName == null
                ? null
                : LocalDropboxPathHelper.GetDropboxRelativeToRootPathForRelativePathForDisplay(teamDropboxProjectDirectoryInfo.DropboxDirectoryRelativeToRootName);
            // Trailing separators are trimmed first because Path.GetFileName returns an empty
            // string for a path that ends in one. For example, 'D:\Data\Team\' becomes
            // 'D:\Data\Team' and yields 'Team'.
            TeamDropboxProjectLocationPrefix = teamDropboxProjectDirectoryInfo?.DropboxRootDirectoryFullName == null
                ? null
                : Path.GetFileName(teamDropboxProjectDirectoryInfo.DropboxRootDirectoryFullName.TrimEnd('\\', '/'));
            TeamDropboxProjectLocationStorageInfo = teamDropboxProjectDirectoryInfo == null
                ? null
                : new PathStorageInfo
                {
                    LocalPathFullName = teamDropboxProjectDirectoryInfo.DropboxDirectoryFullName,
                    StorageRootDirectoryFullName = teamDropboxProjectDirectoryInfo.DropboxRootDirectoryFullName,
                    ProjectStorageType = ProjectStorageType.DropboxTeam,
                    PathRelativeToStorageRootName = teamDropboxProjectDirectoryInfo.DropboxDirectoryRelativeToRootName,
                    IsDirectory = true
                };
        }

        private void SetPersonalDropboxProjectDirectory(DropboxDirectoryInfo personalDropboxProjectDirectoryInfo)
        {
            PersonalDropboxNewProjectLocationDirectoryInfo = personalDropboxProjectDirectoryInfo;
            // Mirrors the team setter for the personal account, building the same derived values
            // with DropboxPersonal as the storage type.
            RelativeProjectLocationForNewPersonalDropboxProject = personalDropboxProjectDirectoryInfo?.DropboxDirectoryRelativeToRootName == null
                ? null
                : LocalDropboxPathHelper.GetDropboxRelativeToRootPathForRelativePathForDisplay(personalDropboxProjectDirectoryInfo.DropboxDirectoryRelativeToRootName);
            PersonalDropboxProjectLocationPrefix = personalDropboxProjectDirectoryInfo?.DropboxRootDirectoryFullName == null
                ? null
                : Path.GetFileName(personalDropboxProjectDirectoryInfo.DropboxRootDirectoryFullName.TrimEnd('\\', '/'));
            PersonalDropboxProjectLocationStorageInfo = personalDropboxProjectDirectoryInfo == null
                ? null
                : new PathStorageInfo
                {
                    LocalPathFullName = personalDropboxProjectDirectoryInfo.DropboxDirectoryFullName,
                    StorageRootDirectoryFullName = personalDropboxProjectDirectoryInfo.DropboxRootDirectoryFullName,
                    ProjectStorageType = ProjectStorageType.DropboxPersonal,
                    PathRelativeToStorageRootName = personalDropboxProjectDirectoryInfo.DropboxDirectoryRelativeToRootName,
                    IsDirectory = true
                };
        }

        private void SetActiveProjectTemplateId(Guid activeId)
        {
            ActiveProjectTemplateId = activeId;
        }

        private void HandlePickedPath(string pickedPath)
        {
            // A non-empty pick is turned into a list item for the active storage type, and the
            // folders under it are loaded.
            if (!string.IsNullOrEmpty(pickedPath))
            {
                var resultantItem = ConvertToPathListViewItem(pickedPath, ActiveProjectLocationStorageType);
                SetSelectableFoldersForSelectedDirectory(resultantItem.PathStorageInfo);

                return;
            }

            // An empty pick resets the picker to drive level: it lists the selectable drives, the
            // location becomes an empty local directory, and both breadcrumb paths are cleared, so
            // PickParentBreadcrumb then does nothing.
            SelectableFolders = new PathListViewModel(GetSelectableDrivePaths());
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

        private void CreateFolder(string newFolderName)
        {
            // Nothing is created without a current breadcrumb directory. Directory.CreateDirectory
            // also succeeds when the folder already exists, so an existing name just moves the
            // picker into it. Any exception is caught and dropped, so a failure shows no message
            // to the user.
            if (!string.IsNullOrEmpty(SelectedBreadcrumbPath))
            {
                var newFolderDirectory = Path.Combine(SelectedBreadcrumbPath, newFolderName);

                try
                {
                    Directory.CreateDirectory(newFolderDirectory);
                    var resultantItem = ConvertToPathListViewItem(newFolderDirectory, ActiveProjectLocationStorageType);
                    SetSelectableFoldersForSelectedDirectory(resultantItem.PathStorageInfo);
                }
                catch (Exception)
                {
                }
            }
        }

        private void PickParentBreadcrumb()
        {
            if (string.IsNullOrEmpty(SelectedBreadcrumbPath))
            {
                return;
            }

            var directoryInfo = new DirectoryInfo(SelectedBreadcrumbPath);
            // A drive root such as 'C:\' has no parent, which gives an empty string here.
            var parentDirectory = directoryInfo.Parent?.FullName ?? string.Empty;
            // Moving up is unrestricted when no root path is set; otherwise it happens only while
            // the parent is still within SelectedBreadcrumbRootPath, so browsing stays inside that
            // root.
            if (string.IsNullOrEmpty(SelectedBreadcrumbRootPath) || PathHelper.IsSubPathOf(parentDirectory, SelectedBreadcrumbRootPath, true))
            {
                PickBreadcrumbCommand.Execute(parentDirectory);
            }
        }

        private bool GetIsCreateNewProjectButtonEnabled()
        {
            return IsCreateNewProjectButtonEnabled;
        }

        private string GetProjectImageSourceUri()
        {
            // Both Dropbox types share one image and Local has its own, while any other value
            // throws.
            switch (ActiveProjectLocationStorageType)
            {
                case ProjectStorageType.Local:
                    return ResourceFacade.GetImageSourceUri(StringResolver.ResolveString(-1973146784));

                case ProjectStorageType.DropboxTeam:
                case ProjectStorageType.DropboxPersonal:
                    return ResourceFacade.GetImageSourceUri(StringResolver.ResolveString(-1973147451));

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string GetNewProjectValidationMessage()
        {
            var newProjectLocation = GetNewProjectLocationForValidation();

            // A stored warning is shown only while the location is unset or still equals the
            // location it was raised for; once another path is picked, the remaining checks run
            // instead.
            if (!string.IsNullOrEmpty(InvalidProjectLocationWarning) &&
                (newProjectLocation == null || newProjectLocation == InvalidProjectLocation))
            {
                return InvalidProjectLocationWarning;
            }

            // The checks run in a fixed order and return at the first problem: name characters,
            // then location characters, then the validity of the full local path. The resolved
            // separator joins the offending characters before they go into the format string.
            var invalidNameChars = FileUtilities.FindInvalidChars(NewProjectName, false);
            if (invalidNameChars.Any())
            {
                return string.Format(MessageResources.NewProject_InvalidCharsInName,
                    string.Join(StringResolver.ResolveString(-1973307195), invalidNameChars));
            }

            var invalidLocationChars = PathHelper.FindInvalidPathChars(newProjectLocation);
            if (invalidLocationChars.Any())
            {
                return string.Format(MessageResources.NewProject_InvalidCharsInLocation,
                    string.Join(StringResolver.ResolveString(-1973307195), invalidLocationChars));
            }

            // The path check is skipped when there is no location at all, and an empty result
            // means the input passed every check.
            if (newProjectLocation != null && !PathHelper.IsValidPath(GetNewProjectLocationDirectoryFullName()))
            {
                return MessageResources.NewProject_InvalidLocationPathWarning;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string rather than null when no location is set, as does
        /// GetLocalProjectPathFullName.
        /// </summary>
        private string GetStorageRootDirectoryFullName() =>
            ProjectLocationStorageInfo?.StorageRootDirectoryFullName ?? string.Empty;

        private string GetLocalProjectPathFullName() =>
            ProjectLocationStorageInfo?.LocalPathFullName ?? string.Empty;
    }
}
