/*
 * Backs the open-project backstage page. The page's tab menu holds recent projects,
 * shared-with-me, team and personal Dropbox, connections, This PC and a browse entry. Each tab's
 * selection callback sets which sub-view is visible. The team, personal and This PC tabs also set
 * the active storage type and fill the folder list from that storage's remembered browse
 * directory. Recent and Dropbox project lists arrive through IProjectSource observables subscribed
 * in the constructor. Project infos become list items whose select command opens the project
 * through IProjectService5. DoComposeTabMenu adds the items that CreateNonCloudMenuItems stored in
 * fields, so those items must be built before any compose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.Backstage;
using DorveTo.Core.WPF.ViewModel.Highlight;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.Backstage
{
    [NotifyPropertyChanged]
    internal partial class OpenProjectViewModel : CloudStorageConnectionViewModelBase
    {
        private readonly IDropboxBrowser _projectBrowseDirectoryFeatureService;
        /// <summary>
        /// Used by the browse command, by each recent item's select command, by the folder listing
        /// and by the shared-with-me tab callback.
        /// </summary>
        private readonly IProjectService5 _projectFeatureService;

        /// <summary>
        /// Built once by CreateNonCloudMenuItems and read by DoComposeTabMenu, so every compose
        /// adds these same instances instead of new ones.
        /// </summary>
        private TabMenuListItem _recentProjectsTabMenuItem;
        private TabMenuListItem _sharedWithMeTabMenuItem;
        private TabMenuListItem _thisPcTabMenuItem;
        /// <summary>
        /// Not selectable and carrying its own command. It is appended to TabMenuItems directly
        /// rather than through AddTabToMenu, so it gets no selection callback.
        /// </summary>
        private TabMenuListItem _browseTabMenuItem;

        private bool backingCurrentFolderIsDefault;
        private IReadOnlyList<ProjectInfo> _allRecentProjects;
        private IReadOnlyList<ProjectInfo> _allSharedWithMeProjects;
        private IReadOnlyList<ProjectInfo> backingSharedWithMeProjectInfos;

        private bool canOpenProjectFile;
        private bool showCloudProjects;
        private bool showRecentProjects;
        private bool isBrowsing;

        private IObservable<bool> openableProjectsObservable;

        private IObservable<ObservableBoolean> _cloudStorageConnectionInitializedObservable;
        private OneShotLatch _canOpenProjectFileFlag = new OneShotLatch(true);

        /// <summary>
        /// One remembered directory per storage. When its tab is selected, the matching tab
        /// callback lists this directory; the local one is seeded in the constructor.
        /// </summary>
        private PathStorageInfo localProjectBrowseDirectory;
        private PathStorageInfo backingTeamDropboxBrowseInfo;
        private PathStorageInfo personalDropboxProjectBrowseDirectory;

        /// <summary>
        /// Replaced by a new PathListViewModel on every listing, including a failed one.
        /// </summary>
        private PathListViewModel pathList;

        private string _breadcrumbWarningMessage;
        /// <summary>
        /// Set by a navigation tab callback just before listing, because the listing reads it to
        /// convert each entry.
        /// </summary>
        private ProjectStorageType _activePathNavigationProjectStorageType;

        private string backingStorageRootImageSourceUri;
        private string lastOpenedProjectPath;

        private readonly Signal<IReadOnlyList<ProjectInfo>> _recentLocalProjectInfos;
        private readonly Signal<OpenableDropboxProjectsDto> SelectedDropboxConnection;

        /// <summary>
        /// Follows the recent and the Dropbox projects; there are openable projects while the recent
        /// list holds one, and the cloud storage is ready at its first list of connections. This PC
        /// starts at the documents folder, as the file dialogs do.
        /// </summary>
        public OpenProjectViewModel(Contract.IViewModelObservables viewModelObservables, IDropboxService2 cloudStorageConnectionFeatureService,
            IDropboxBrowser projectBrowseDirectoryFeatureService, IProjectService5 projectFeatureService, IProjectSource recentProjectSource)
            : base(viewModelObservables, cloudStorageConnectionFeatureService)
        {
            _projectBrowseDirectoryFeatureService = projectBrowseDirectoryFeatureService;
            _projectFeatureService = projectFeatureService;
            AllRecentProjects = new ProjectListViewModel(Array.Empty<ProjectsListItem>());
            SharedWithMeProjects = new ProjectListViewModel(Array.Empty<ProjectsListItem>());

            recentProjectSource.ObserveProjects().Subscribe(SetRecentLocalProjectInfos);
            recentProjectSource.ObserveOpenableDropboxProjects().Subscribe(SetDropboxProjectInfos);
            _recentLocalProjectInfos = new Signal<IReadOnlyList<ProjectInfo>>(recentProjectSource.ObserveProjects());
            SelectedDropboxConnection = new Signal<OpenableDropboxProjectsDto>(recentProjectSource.ObserveOpenableDropboxProjects());
            // Maps each recent-project list to whether it is non-empty: a list of 0 projects gives
            // false, a list of 3 gives true.
            openableProjectsObservable = recentProjectSource.ObserveProjects().Select(projects => projects.Count > 0);
            // Each emitted connection list becomes ObservableBoolean.Changed, so subscribers get
            // one tick per connection update and none of the connection data.
            _cloudStorageConnectionInitializedObservable = cloudStorageConnectionFeatureService.ObserveConnections()
                .Select(connections => ObservableBoolean.Changed);
            SetLocalProjectBrowseDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            FollowConnections();
        }

        /// <summary>
        /// Assigned only by SetSelectablePathsForSelectedDirectory in this code, so it follows the
        /// last location listed.
        /// </summary>
        public PathStorageInfo ProjectLocationStorageInfo { get; private set; }

        public ProjectListViewModel AllRecentProjects { get; private set; }

        public ProjectListViewModel SharedWithMeProjects { get; private set; }


        /// <summary>
        /// Starts as an empty array, not null, so readers need no null check before the first
        /// notification.
        /// </summary>
        public IReadOnlyList<ProjectInfo> RecentLocalProjectInfos { get; private set; } = Array.Empty<ProjectInfo>();

        public IReadOnlyList<ProjectInfo> RecentDropboxProjectInfos { get; private set; } = Array.Empty<ProjectInfo>();

        /// <summary>
        /// Unlike the two lists above, this one has no initializer, so it reads null until
        /// something assigns it.
        /// </summary>
        public IReadOnlyList<ProjectInfo> SharedWithMeProjectInfos
        {
            get => backingSharedWithMeProjectInfos;
            private set => backingSharedWithMeProjectInfos = value;
        }

        /// <summary>
        /// The browse tab's command: opens the project file chosen in the file dialog. The base
        /// constructor makes it, before the services are set, so the service is read at each run.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public ICommand BrowseAndOpenProjectFileCommand => GetBrowseAndOpenProjectFileCommand(() => _projectFeatureService.ReadProjectDescription());

        /// <summary>Lists the folders and projects of the picked breadcrumb path (the drives for none).</summary>
        [IgnoreAutoChangeNotification]
        public ICommand PickBreadcrumbCommand => new RelayCommand2<string>(OnPathPicked);

        /// <summary>Makes the named folder in the breadcrumb's folder and lists it.</summary>
        [IgnoreAutoChangeNotification]
        public ICommand CreateNewFolderCommand => new RelayCommand2<string>(CreateFolder);

        /// <summary>Lists the breadcrumb's parent folder (the drives above a drive).</summary>
        [IgnoreAutoChangeNotification]
        public ICommand BrowseUpCommand => new RelayCommand(NavigateToParentBreadcrumbPath);

        /// <summary>Opens the recent project that is picked.</summary>
        [IgnoreAutoChangeNotification]
        public ICommand OpenProjectCommand => new RelayCommand2<ProjectInfo>(OpenProject2, CanOpenProject);

        /// <summary>Goes into the picked folder, or opens the picked project, of the folder list.</summary>
        [IgnoreAutoChangeNotification]
        public ICommand OpenPathStorageItemCommand => new RelayCommand2<PathStorageInfo>(OpenPathStorageItem, CanNavigatePath);

        public bool IsAllRecentProjectsSubViewVisible { get; private set; }

        public bool IsSharedWithMeProjectsSubViewVisible { get; private set; }

        public bool IsPathNavigationSubViewVisible { get; private set; }

        /// <summary>The storage (this PC, team or personal Dropbox) whose folders the path navigation shows.</summary>
        public ProjectStorageType ActivePathNavigationProjectStorageType
        {
            get => _activePathNavigationProjectStorageType;
            private set => _activePathNavigationProjectStorageType = value;
        }

        public IObservable<bool> HasOpenableProjectsObservable => openableProjectsObservable;

        public IObservable<ObservableBoolean> CloudStorageConnectionInitializedObservable =>
            _cloudStorageConnectionInitializedObservable;

        private OneShotLatch CanOpenProjectFileFlag =>
            _canOpenProjectFileFlag;

        public PathStorageInfo LocalProjectBrowseDirectoryStorageInfo
        {
            get => localProjectBrowseDirectory;
            private set => localProjectBrowseDirectory = value;
        }

        public PathStorageInfo TeamDropboxProjectBrowseDirectoryStorageInfo
        {
            get => backingTeamDropboxBrowseInfo;
            private set => backingTeamDropboxBrowseInfo = value;
        }

        public PathStorageInfo PersonalDropboxProjectBrowseDirectoryStorageInfo
        {
            get => personalDropboxProjectBrowseDirectory;
            private set => personalDropboxProjectBrowseDirectory = value;
        }
        
        public PathListViewModel SelectablePathItems
        {
            get => pathList;
            private set => pathList = value;
        }

        public string BreadcrumbWarningMessage
        {
            get => _breadcrumbWarningMessage;
            private set => _breadcrumbWarningMessage = value;
        }

        /// <summary>
        /// Awaits the supplied open call. Nothing here catches, so an exception thrown by the call
        /// reaches the caller.
        /// </summary>
        public async Task OpenProject(Func<Task<OpenResponse>> openProjectfunc)
        {
            var openResponse = await openProjectfunc();
            if (!openResponse.IsSuccess)
            {
                return;
            }
        }

        /// <summary>
        /// Builds the four items that do not depend on a cloud connection and adds each to
        /// _allCreatedTabMenuListItems. Only the browse item gets a command.
        /// </summary>
        protected override void CreateNonCloudMenuItems()
        {
            // Recent projects(local & dropbox)
            _recentProjectsTabMenuItem = new TabMenuListItem
            {
                Group = null, Header = StringResources.RecentProjects,
                IconSourceUri = ResourceFacade.GetImageSourceUri("tempRecentFiles.png")
            };
            // Group null keeps the recent item outside the Dropbox and other-locations groups.
            _allCreatedTabMenuListItems.Add(_recentProjectsTabMenuItem);

            _sharedWithMeTabMenuItem = new TabMenuListItem
            {
                Group = DropboxHeader, Header = StringResources.SharedWithMe,
                IconSourceUri = ResourceFacade.GetImageSourceUri("tempIconSharedWithMe.png")
            };
            _allCreatedTabMenuListItems.Add(_sharedWithMeTabMenuItem);

            // Local "This PC"
            _thisPcTabMenuItem = new TabMenuListItem
            {
                Group = OtherLocationsHeader, Header = ThisPcHeader,
                IconSourceUri = ResourceFacade.GetImageSourceUri("tempiconthispc.png")
            };
            _allCreatedTabMenuListItems.Add(_thisPcTabMenuItem);

            // Browse file system to open project
            _browseTabMenuItem = new TabMenuListItem
            {
                Group = OtherLocationsHeader, Header = StringResources.Browse,
                IconSourceUri = $"{ResourceFacade.ImageRootUri}tempdirectoryclosed11.png",
                Command = BrowseAndOpenProjectFileCommand,
                CanBeSelected = false,
            };
            _allCreatedTabMenuListItems.Add(_browseTabMenuItem);
        }

        /// <summary>
        /// Adds tabs in a fixed order: recent, then shared-with-me, team, personal, connections,
        /// This PC and browse. Shared-with-me is added only when a Dropbox connection is connected.
        /// Team and personal are each added only when that account is present and has no Error. For
        /// example, with TeamAccount null and PersonalAccount carrying an Error, neither Dropbox
        /// path tab appears.
        /// </summary>
        protected override void DoComposeTabMenu(ConnectedDropboxConnectionsPair connectedDropboxAccountsPair)
        {
            // L1: Recent (no structure)
            AddTabToMenu(_recentProjectsTabMenuItem,
                isSelected =>
                {
                    IsAllRecentProjectsSubViewVisible = isSelected;
                });

            if (connectedDropboxAccountsPair.HasConnectedDropboxConnection)
            {
                // L1'': Shared with me (no structure)
                AddTabToMenu(_sharedWithMeTabMenuItem,
                    isSelected =>
                    {
                        IsSharedWithMeProjectsSubViewVisible = isSelected;
                        // Runs on both select and deselect, and the returned task is not awaited.
                        _projectFeatureService.ResetProjectAsync();
                    });
            }

            if (connectedDropboxAccountsPair.TeamAccount != null)
            {
                if (!connectedDropboxAccountsPair.TeamAccount.Error.HasValue)
                {
                    // L2 DROPBOX TEAM
                    AddTabToMenu(_teamDropboxTabMenuItem,
                        isSelected =>
                        {
                            // The team, personal and This PC tabs share one path view. On
                            // deselect, the view is hidden only if
                            // IsNoOtherOpenProjectNavigationTabMenuItemSelected returns true for
                            // this item. Without that check, a deselect callback that runs after
                            // another navigation tab's select would hide the view that tab just
                            // showed.
                            if (isSelected || IsNoOtherOpenProjectNavigationTabMenuItemSelected(_teamDropboxTabMenuItem))
                            {
                                IsPathNavigationSubViewVisible = isSelected;
                            }
                            if (isSelected)
                            {
                                // Set before listing because
                                // SetSelectablePathsForSelectedDirectory passes
                                // ActivePathNavigationProjectStorageType on to the entry
                                // conversion.
                                ActivePathNavigationProjectStorageType = ProjectStorageType.DropboxTeam;
                                SetSelectablePathsForSelectedDirectory(
                                    TeamDropboxProjectBrowseDirectoryStorageInfo);
                            }
                        });
                }
            }
            
            // L2 DROPBOX PERSONAL
            if (connectedDropboxAccountsPair.PersonalAccount != null)
            {
                if (!connectedDropboxAccountsPair.PersonalAccount.Error.HasValue)
                {
                    AddTabToMenu(_personalDropboxTabMenuItem,
                        isSelected =>
                        {
                            if (isSelected || IsNoOtherOpenProjectNavigationTabMenuItemSelected(_personalDropboxTabMenuItem))
                            {
                                IsPathNavigationSubViewVisible = isSelected;
                            }
                            if (isSelected)
                            {
                                // Same pattern as the team tab, but lists the personal Dropbox
                                // directory under the personal storage type.
                                ActivePathNavigationProjectStorageType = ProjectStorageType.DropboxPersonal;
                                SetSelectablePathsForSelectedDirectory(
                                    PersonalDropboxProjectBrowseDirectoryStorageInfo);
                            }
                        });
                }
            }
            
            AddTabToMenu(_connectionsTabMenuItem,
                isSelected =>
                {
                    // The connections flag lives in the base class; this callback only mirrors the
                    // selection into it.
                    IsConnectionsSubViewVisible = isSelected;
                });

            //L2
            AddTabToMenu(_thisPcTabMenuItem,
                isSelected =>
                {
                    if (isSelected || IsNoOtherOpenProjectNavigationTabMenuItemSelected(_thisPcTabMenuItem))
                    {
                        IsPathNavigationSubViewVisible = isSelected;
                    }
                    if (isSelected)
                    {
                        // Local storage type, listing the directory seeded from the documents
                        // folder until another one is set.
                        ActivePathNavigationProjectStorageType = ProjectStorageType.Local;
                        SetSelectablePathsForSelectedDirectory(LocalProjectBrowseDirectoryStorageInfo);
                    }
                });
            // L3 (Browse ... to open file)
            TabMenuItems.Add(_browseTabMenuItem);
        }

        /// <summary>
        /// Clears the recent, shared-with-me and connections flags only.
        /// IsPathNavigationSubViewVisible is changed only by the navigation tab callbacks.
        /// </summary>
        protected override void SetSubviewsInvisible()
        {
            IsAllRecentProjectsSubViewVisible = false;
            IsSharedWithMeProjectsSubViewVisible = false;
            IsConnectionsSubViewVisible = false;
        }

        /// <summary>The menu as it is with no Dropbox account connected.</summary>
        protected override void ComposeTabMenuWithoutConnections()
        {
            // A new pair with TeamAccount and PersonalAccount left unset, so both Dropbox path
            // tabs are skipped, while recent, connections, This PC and browse are still added.
            DoComposeTabMenu(new ConnectedDropboxConnectionsPair());
        }

        /// <summary>With no connection error the page opens on the recent projects.</summary>
        protected override void SetSelectedMenuItemAtTabMenuInitialComposeWhenNoConnectionError()
        {
            _recentProjectsTabMenuItem.IsSelected = true;
        }

        /// <summary>
        /// Fills the storage-specific name and icons first, then the fields common to every
        /// storage. A storage type outside the three cases gets only the common fields, so its
        /// ProjectFullName stays unset.
        /// </summary>
        private ProjectsListItem ConvertProjectInfoToProjectsListItem(ProjectInfo projectInfo)
        {
            var projectsListItem = new ProjectsListItem();

            switch (projectInfo.ProjectStorageType)
            {
                case ProjectStorageType.Local:
                    // Local projects get a fixed check icon for sync status, with no folder icon.
                    projectsListItem.ProjectFullName = projectInfo.DisplayName;
                    projectsListItem.SyncStatusImageSourceUri =
                        ResourceFacade.GetImageSourceUri("tempcheckedarrow.png");
                    break;
                
                case ProjectStorageType.DropboxTeam:
                    UpdateDropboxProjectsListItem(
                        ref projectsListItem,
                        projectInfo, 
                        "tempiconteam.png");
                    break;

                case ProjectStorageType.DropboxPersonal:
                    UpdateDropboxProjectsListItem(
                        ref projectsListItem,
                        projectInfo, 
                        "tempicondropbox.png");
                    break;
                          
            }

            projectsListItem.ProjectShortName = new SearchHighlightTextViewModel(projectInfo.FileShortName);
            // A null LastOpened shows the literal "TODAY". Otherwise the date is formatted with
            // ToShortDateString in the current culture.
            projectsListItem.LastOpened = projectInfo.LastOpened?.ToShortDateString() ?? "TODAY";
            projectsListItem.ProjectInfo = projectInfo;
            // Each item's command captures its own projectInfo. It opens that project through
            // OpenFromStorage, using the storage info built by Convert.
            projectsListItem.OnSelectCommand = new RelayCommand(async () =>
                {
                    var openResponse = await _projectFeatureService.OpenFromStorage(Convert(projectInfo));
                    if (!openResponse.IsSuccess)
                    {
                        return;
                    }
                });
            return projectsListItem;
        }

        /// <summary>
        /// Sets the display name, a folder icon chosen by permission, and a sync icon. A synced
        /// project gets the check arrow; an online-only one gets the no-sync icon. A status that is
        /// neither leaves SyncStatusImageSourceUri unchanged.
        /// </summary>
        private static void UpdateDropboxProjectsListItem(ref ProjectsListItem listItem, ProjectInfo projectInfo, string dropboxRootForDisplay)
        {
            listItem.ProjectFullName =  projectInfo.DisplayName;

            // Only the owner permission gets the open-folder icon. Every other permission value shows
            // the shared-with-me icon.
            var folderImage = projectInfo.Permission == AccessPermission.Owner
                ? "tempfolderopen.png"
                : "tempfoldersharedwithmeblue.png";
                    
            listItem.FullNameImageSourceUri =
                ResourceFacade.GetImageSourceUri(folderImage);

            // IsSynced is tested first, so a status reporting both synced and online-only shows
            // the check arrow.
            if (projectInfo.SyncStatus.IsSynced)
            {
                listItem.SyncStatusImageSourceUri =
                    ResourceFacade.GetImageSourceUri("tempcheckarrow.png");
            }
            else if (projectInfo.SyncStatus.IsOnlineOnly)
            {
                listItem.SyncStatusImageSourceUri =
                    ResourceFacade.GetImageSourceUri("tempnosync.png");
            }
        }

        /// <summary>
        /// The command can run only while IsAppLicensedNonBusy is true. BindProperty ties
        /// re-evaluation of that condition to changes of the property. The property getter calls
        /// this method on every read, so each read gets a new command.
        /// </summary>
        private ICommand GetBrowseAndOpenProjectFileCommand(Func<Task<string>> getSelectedProjectFileToOpenFunc)
        {
            return new RelayCommand(async () =>
            {
                // The file is chosen first, then opened from its path.
                var openResponse =
                    await _projectFeatureService.OpenFromPath(await getSelectedProjectFileToOpenFunc());

                if (!openResponse.IsSuccess)
                {
                    return;
                }
            }, () => IsAppLicensedNonBusy).BindProperty(this, viewModel => viewModel.IsAppLicensedNonBusy);
        }

        /// <summary>
        /// Carries the local full name, the name relative to the storage root and the storage type
        /// into the storage info that OpenFromStorage takes.
        /// </summary>
        private static ProjectStorageInfo Convert(ProjectInfo projectInfo) =>
            new ProjectStorageInfo(projectInfo.LocalFileFullName, projectInfo.StorageFileRelativeToRootName, projectInfo.ProjectStorageType);
        
        /// <summary>
        /// ProjectLocationStorageInfo and the breadcrumb's path are set even when the directory
        /// cannot be listed. The view then shows an empty list with the breadcrumb warning, not the
        /// previous location's contents.
        /// </summary>
        private void SetSelectablePathsForSelectedDirectory(PathStorageInfo selectedPathStorageInfo)
        {
            IEnumerable<PathListViewItem> selectablePathsForDirectory =
                GetSelectablePathsForDirectory(selectedPathStorageInfo.LocalPathFullName,
                    ActivePathNavigationProjectStorageType);
            
            // A null result means the directory could not be listed.
            if (selectablePathsForDirectory != null)
            {
                SelectablePathItems = new PathListViewModel(selectablePathsForDirectory);
                BreadcrumbWarningMessage = null;
            }
            else
            {
                // An empty list replaces the previous contents, so stale folders are never shown
                // under the new breadcrumb.
                SelectablePathItems = new PathListViewModel(new List<PathListViewItem>());
                BreadcrumbWarningMessage = MessageResources.BreadcrumbWarningMessage_PathNotFound;
            }

            ProjectLocationStorageInfo = selectedPathStorageInfo;
            // The breadcrumb path and root both come from the selected info, so they stay in step
            // with ProjectLocationStorageInfo.
            SelectedBreadcrumbPath = selectedPathStorageInfo.LocalPathFullName;
            SelectedBreadcrumbRootPath = selectedPathStorageInfo.StorageRootDirectoryFullName;
        }

        /// <summary>
        /// Returns null whenever the ValidationDetails reports any warning or error; the caller
        /// shows that as the path-not-found warning. Otherwise it returns a new list with the
        /// converted GetWarnings entries first, followed by the converted GetErrors entries, all
        /// tagged with the given storage type.
        /// </summary>
        private IEnumerable<PathListViewItem> GetSelectablePathsForDirectory(string directoryFullName, ProjectStorageType projectStorageType)
        {
            ValidationDetails subFoldersAndFiles =
                _projectFeatureService.CreateProjectFromTemplate(directoryFullName);

            if (!subFoldersAndFiles.HasWarnings() && !subFoldersAndFiles.HasErrors())
            {
                var selectableFolders = subFoldersAndFiles.GetWarnings().Select(selectableFolder =>
                        ConvertDirectoryToPathListViewItem(selectableFolder, projectStorageType))
                    .ToList();

                var selectablePaths = subFoldersAndFiles.GetErrors().Select(
                        additionalItem => ConvertFileToPathListViewItem(additionalItem, projectStorageType))
                    .ToList();

                // Concat keeps order, so folders come before the other entries in the list view.
                var selectableProjectsAndOtherOptions = Enumerable.Concat(
                    selectableFolders,
                    selectablePaths).ToList();

                return selectableProjectsAndOtherOptions;
            }

            return null;
        }
    }
}
