/*
 * Gives this partial view model private properties and Get/Set method pairs over its backing
 * fields, so other code can reach project lists, browse locations, observable streams and names
 * with one call per value. Each property passes straight through to a field whose name can differ
 * from the property's. The methods go through those properties, so a read or write reaches the
 * same field either way. Two methods read or write one of the local, team and personal browse
 * locations, chosen by ActivePathNavigationProjectStorageType, and a third picks a storage image
 * the same way. Each of those three throws ArgumentOutOfRangeException for a value outside the
 * three cases.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources;
using DorveTo.Core.WPF.ViewModel.Backstage;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.Backstage
{
    internal partial class OpenProjectViewModel : CloudStorageConnectionViewModelBase
    {
        private bool _currentFolderIsDefault
        {
            get { return backingCurrentFolderIsDefault; }
            set { backingCurrentFolderIsDefault = value; }
        }

        /// <summary>
        /// Backed by _allRecentProjects. GetLocalProjects and SetLocalProjects go through this
        /// property, so all of them refer to one list.
        /// </summary>
        private IReadOnlyList<ProjectInfo> LocalProjects
        {
            get { return _allRecentProjects; }
            set { _allRecentProjects = value; }
        }

        /// <summary>
        /// Stores into _allSharedWithMeProjects, a different field from
        /// backingSharedWithMeProjectInfos used by PersonalDropboxProjects, so the team and
        /// personal lists are held apart.
        /// </summary>
        private IReadOnlyList<ProjectInfo> TeamDropboxProjects
        {
            get { return _allSharedWithMeProjects; }
            set { _allSharedWithMeProjects = value; }
        }

        private IReadOnlyList<ProjectInfo> PersonalDropboxProjects
        {
            get { return backingSharedWithMeProjectInfos; }
            set { backingSharedWithMeProjectInfos = value; }
        }

        /// <summary>
        /// Keeps its flag in canOpenProjectFile, so setting this property changes what any other
        /// reader of that field sees.
        /// </summary>
        private bool IsLoadingProjects
        {
            get { return canOpenProjectFile; }
            set { canOpenProjectFile = value; }
        }

        /// <summary>
        /// Keeps its flag in showCloudProjects, so a write here is a write to that field.
        /// </summary>
        private bool IsConnecting
        {
            get { return showCloudProjects; }
            set { showCloudProjects = value; }
        }

        /// <summary>
        /// Keeps its flag in showRecentProjects, so a write here is a write to that field.
        /// </summary>
        private bool IsProjectSelected
        {
            get { return showRecentProjects; }
            set { showRecentProjects = value; }
        }

        private bool IsBrowsing
        {
            get { return isBrowsing; }
            set { isBrowsing = value; }
        }

        /// <summary>
        /// Holds the stream in openableProjectsObservable. Setting it replaces only the reference,
        /// so subscribers to an earlier stream stay attached to that earlier stream.
        /// </summary>
        private IObservable<bool> CanOpenStream
        {
            get { return openableProjectsObservable; }
            set { openableProjectsObservable = value; }
        }

        private IObservable<ObservableBoolean> SelectionStream
        {
            get { return _cloudStorageConnectionInitializedObservable; }
            set { _cloudStorageConnectionInitializedObservable = value; }
        }

        /// <summary>
        /// Keeps the OneShotLatch in _canOpenProjectFileFlag. GetProjectSource returns this same
        /// instance rather than a new one.
        /// </summary>
        private OneShotLatch ProjectSource
        {
            get { return _canOpenProjectFileFlag; }
            set { _canOpenProjectFileFlag = value; }
        }

        private PathStorageInfo LocalBrowseStorage
        {
            get { return localProjectBrowseDirectory; }
            set { localProjectBrowseDirectory = value; }
        }

        private PathStorageInfo TeamDropboxBrowseStorage
        {
            get { return backingTeamDropboxBrowseInfo; }
            set { backingTeamDropboxBrowseInfo = value; }
        }

        private PathStorageInfo PersonalDropboxBrowseStorage
        {
            get { return personalDropboxProjectBrowseDirectory; }
            set { personalDropboxProjectBrowseDirectory = value; }
        }

        private PathListViewModel PathList
        {
            get { return pathList; }
            set { pathList = value; }
        }

        /// <summary>
        /// Backed by _breadcrumbWarningMessage, so a name written here is what a read of that field
        /// returns.
        /// </summary>
        private string SelectedProjectName
        {
            get { return _breadcrumbWarningMessage; }
            set { _breadcrumbWarningMessage = value; }
        }

        private ProjectStorageType PathNavigationStorageKind
        {
            get { return _activePathNavigationProjectStorageType; }
            set { _activePathNavigationProjectStorageType = value; }
        }

        /// <summary>
        /// Backed by backingStorageRootImageSourceUri, so this name and that field share one value.
        /// </summary>
        private string SelectedFolderName
        {
            get { return backingStorageRootImageSourceUri; }
            set { backingStorageRootImageSourceUri = value; }
        }

        /// <summary>
        /// Backed by lastOpenedProjectPath, so this name and that field share one value.
        /// </summary>
        private string DefaultFolderName
        {
            get { return lastOpenedProjectPath; }
            set { lastOpenedProjectPath = value; }
        }

        private IReadOnlyList<ProjectInfo> GetLocalProjects()
        {
            return LocalProjects;
        }

        /// <summary>
        /// Stores the reference as given, with no copy made here, so later changes to a mutable
        /// list passed in are visible through GetLocalProjects.
        /// </summary>
        private void SetLocalProjects(IReadOnlyList<ProjectInfo> value)
        {
            LocalProjects = value;
        }

        private IReadOnlyList<ProjectInfo> GetTeamDropboxProjects()
        {
            return TeamDropboxProjects;
        }

        private void SetTeamDropboxProjects(IReadOnlyList<ProjectInfo> value)
        {
            TeamDropboxProjects = value;
        }

        private IReadOnlyList<ProjectInfo> GetPersonalDropboxProjects()
        {
            return PersonalDropboxProjects;
        }

        private void SetPersonalDropboxProjects(IReadOnlyList<ProjectInfo> value)
        {
            PersonalDropboxProjects = value;
        }

        private IObservable<bool> GetCanOpenStream()
        {
            return CanOpenStream;
        }

        private IObservable<ObservableBoolean> GetSelectionStream()
        {
            return SelectionStream;
        }

        private OneShotLatch GetProjectSource()
        {
            return ProjectSource;
        }

        private PathStorageInfo GetLocalBrowseStorage()
        {
            return LocalBrowseStorage;
        }

        private void SetLocalBrowseStorage(PathStorageInfo value)
        {
            LocalBrowseStorage = value;
        }

        private PathStorageInfo GetTeamDropboxBrowseStorage()
        {
            return TeamDropboxBrowseStorage;
        }

        private void SetTeamDropboxBrowseStorage(PathStorageInfo value)
        {
            TeamDropboxBrowseStorage = value;
        }

        private PathStorageInfo GetPersonalDropboxBrowseStorage()
        {
            return PersonalDropboxBrowseStorage;
        }

        private void SetPersonalDropboxBrowseStorage(PathStorageInfo value)
        {
            PersonalDropboxBrowseStorage = value;
        }

        private PathListViewModel GetPathList()
        {
            return PathList;
        }

        private void SetPathList(PathListViewModel value)
        {
            PathList = value;
        }

        private string GetSelectedProjectName()
        {
            return SelectedProjectName;
        }

        private void SetSelectedProjectName(string value)
        {
            SelectedProjectName = value;
        }

        /// <summary>
        /// Uses null-conditional access and then coalescing. If ProjectLocationStorageInfo is null,
        /// or its StorageRootDirectoryFullName is null, the result is string.Empty, so callers
        /// never get null.
        /// </summary>
        private string GetProjectLocationRootPath()
        {
            return ProjectLocationStorageInfo?.StorageRootDirectoryFullName ?? string.Empty;
        }

        /// <summary>
        /// Applies the same null handling as the root path getter, here to LocalPathFullName.
        /// </summary>
        private string GetProjectLocationLocalPath()
        {
            return ProjectLocationStorageInfo?.LocalPathFullName ?? string.Empty;
        }

        /// <summary>
        /// Maps the active navigation storage type to its browse location, with one property each
        /// for Local, DropboxTeam and DropboxPersonal. Any other enum value throws, including one
        /// cast from an unlisted integer.
        /// </summary>
        private PathStorageInfo GetActiveBrowseStorageInfo()
        {
            switch (ActivePathNavigationProjectStorageType)
            {
                case ProjectStorageType.Local:
                    return LocalProjectBrowseDirectoryStorageInfo;
                case ProjectStorageType.DropboxTeam:
                    return TeamDropboxProjectBrowseDirectoryStorageInfo;
                case ProjectStorageType.DropboxPersonal:
                    return PersonalDropboxProjectBrowseDirectoryStorageInfo;
                default:
                    // No parameter name or message is passed, so the exception carries only its
                    // default text.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Writes only the browse location for the current storage type and leaves the other two as
        /// they were. To target a different location, set ActivePathNavigationProjectStorageType
        /// before calling this.
        /// </summary>
        private void SetActiveBrowseStorageInfo(PathStorageInfo value)
        {
            switch (ActivePathNavigationProjectStorageType)
            {
                case ProjectStorageType.Local:
                    LocalProjectBrowseDirectoryStorageInfo = value;
                    return;
                case ProjectStorageType.DropboxTeam:
                    TeamDropboxProjectBrowseDirectoryStorageInfo = value;
                    return;
                case ProjectStorageType.DropboxPersonal:
                    PersonalDropboxProjectBrowseDirectoryStorageInfo = value;
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string GetSelectedFolderName()
        {
            return SelectedFolderName;
        }

        private void SetSelectedFolderName(string value)
        {
            SelectedFolderName = value;
        }

        private string GetDefaultFolderName()
        {
            return DefaultFolderName;
        }

        private void SetDefaultFolderName(string value)
        {
            DefaultFolderName = value;
        }

        /// <summary>
        /// Resolves a resource key through StringResolver and turns it into an image URI. Local
        /// uses one key, while DropboxTeam and DropboxPersonal fall through to a second, shared
        /// key, so both Dropbox kinds show the same image.
        /// </summary>
        private string GetActiveStorageImageUri()
        {
            switch (ActivePathNavigationProjectStorageType)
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
    }
}
