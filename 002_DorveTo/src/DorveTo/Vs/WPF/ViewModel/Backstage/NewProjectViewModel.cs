/*
 * Drives the backstage page for creating a new project: the user names it, picks a template and
 * chooses a location among the This PC, Browse and Dropbox tabs. Template and active-project
 * streams from the project service feed the template list and the selected template id. Picking a
 * location goes through SetSelectableFoldersForSelectedDirectory, which lists the folder's
 * subfolders, sets the breadcrumb and stores the chosen PathStorageInfo that the create command
 * depends on. Folder and drive entries are built as PathListViewItem objects whose PathStorageInfo
 * records the local path, the path relative to the storage root and the storage type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using PostSharp.Aspects;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.Backstage;
using DorveTo.Core.WPF.ViewModel.Highlight;

namespace DorveTo.Vs.WPF.ViewModel.Backstage
{
    internal partial class NewProjectViewModel : CloudStorageConnectionViewModelBase
    {
        #region Private fields

        /// <summary>
        /// Asked for a directory's subfolders through the feedback of its CreateProject call, in
        /// GetSelectableFoldersForDirectory.
        /// </summary>
        private readonly IProjectService5 _projectFeatureService;
        private readonly IProjectOperations _vsProjectFeatureService;

        /// <summary>
        /// Filled by CreateNonCloudMenuItems and null before it runs.
        /// </summary>
        private TabMenuListItem _thisPcTabMenuItem;
        private TabMenuListItem _browseTabMenuItem;

        /// <summary>
        /// Pairs of template id and display name, kept in the order they arrive from the template
        /// stream.
        /// </summary>
        private IReadOnlyList<Tuple<Guid, string>> sortedProjectTemplates;
        private Guid selectedTemplateId;
        private string selectedTemplateName;
        private PathListViewModel selectableFoldersModel;
        private string newProjectName;
        private string _newProjectValidationWarning;
        private string newProjectCreationError;
        private string _selectedBreadcrumbRootPath;
        private string _selectedBreadcrumbPath;
        private ProjectStorageType activeProjectLocationStorageType;
        private bool isNewProjectValidationWarningVisible;
        private bool _isBreadcrumbWarningVisible;
        private string _cloudSlogan;
        private string _breadcrumbWarningMessage;
        private string invalidProjectLocation;
        /// <summary>
        /// The location the project will be created in, while the fields below hold a location for
        /// each storage kind separately.
        /// </summary>
        private PathStorageInfo projectLocationStorageInfo;
        private PathStorageInfo localProjectLocationStorageInfo;
        private PathStorageInfo teamDropboxProjectLocationStorageInfo;
        private PathStorageInfo personalDropboxProjectLocationStorageInfo;
        /// <summary>
        /// Paired with RelativeProjectLocationForNewTeamDropboxProject, which has its own
        /// auto-property and does not read this field.
        /// </summary>
        private string relativeProjectLocationForNewTeamDropboxProject;
        private string storageRootImageSourceUri;
        private string _invalidProjectLocationWarning;
        private DropboxDirectoryInfo teamDropboxNewProjectLocationDirectoryInfo;
        private DropboxDirectoryInfo personalDropboxNewProjectLocationDirectoryInfo;

        #endregion Private fields

        /// <summary>
        /// Follows the project templates and the active one; the This PC tab starts at the
        /// documents folder, as the file dialogs do, and the Dropbox tabs follow the cloud storage
        /// connections (the base class).
        /// </summary>
        public NewProjectViewModel(DorveTo.Core.WPF.ViewModel.Contract.IViewModelObservables viewModelObservables,
            IDropboxService2 cloudStorageConnectionFeatureService, IProjectService5 projectFeatureService,
            IProjectOperations vsProjectFeatureService, IProjectService projectTemplateFeatureService)
            : base(viewModelObservables, cloudStorageConnectionFeatureService)
        {
            _projectFeatureService = projectFeatureService;
            _vsProjectFeatureService = vsProjectFeatureService;

            // Both subscriptions are made before the local location is set, so the template list
            // and active id can arrive while the page is still being built.
            projectTemplateFeatureService.ProjectNamesStream().Subscribe(UpdateSortedProjectTemplates);
            projectTemplateFeatureService.ActiveProjectChanges().Subscribe(SetActiveProjectTemplateId);
            // On Windows, SpecialFolder.Personal resolves to the same folder as MyDocuments, so
            // This PC starts in the user's documents folder.
            SetLocalProjectLocation(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            FollowConnections();
        }

        #region Public properties

        public IReadOnlyList<Tuple<Guid, string>> SortedProjectTemplates
        {
            get { return sortedProjectTemplates; }
            // Selects the first template on every assignment by writing the fields directly, so
            // ActiveProjectTemplateId changes too; for [(g1, "A"), (g2, "B")] it becomes g1 with
            // name "A". An empty list throws ArgumentOutOfRangeException and null throws
            // NullReferenceException.
            set
            {
                sortedProjectTemplates = value;
                selectedTemplateId = sortedProjectTemplates[0].Item1;
                selectedTemplateName = sortedProjectTemplates[0].Item2;
            }
        }

        /// <summary>
        /// PostSharp attribute that tells the change-notification analysis to accept this getter
        /// without checking its dependencies.
        /// </summary>
        [SafeForDependencyAnalysis]
        public string StorageRootImageSourceUri => storageRootImageSourceUri;

        /// <summary>
        /// Every location change across the tabs ends here, so the folder list, the breadcrumb and
        /// ProjectLocationStorageInfo always describe the same directory.
        /// </summary>
        private void SetSelectableFoldersForSelectedDirectory(PathStorageInfo selectedPathStorageInfo)
        {
            // The items are tagged with ActiveProjectLocationStorageType, so the tab's storage
            // type must be set before this call or the folders get the wrong prefix and root.
            IEnumerable<PathListViewItem> newSelectableFolders = GetSelectableFoldersForDirectory(selectedPathStorageInfo.LocalPathFullName, ActiveProjectLocationStorageType);
            // Null means the project service's feedback had warnings or errors for this directory.
            if (newSelectableFolders != null)
            {
                SelectableFolders = new PathListViewModel(newSelectableFolders);
                BreadcrumbWarningMessage = null;
            }
            else
            {
                // An empty list rather than null, so the view always has a model to bind to.
                SelectableFolders = new PathListViewModel(new List<PathListViewItem>());
                BreadcrumbWarningMessage = MessageResources.BreadcrumbWarningMessage_PathNotFound;
            }

            // Stored in both branches, so the location is kept even when its subfolders could not
            // be listed; the breadcrumb shows it. The create button only checks that
            // LocalPathFullName is non-empty.
            ProjectLocationStorageInfo = selectedPathStorageInfo;
            // The breadcrumb shows the full local path, and its root lets the view tell where the
            // storage starts; drives have an empty root.
            SelectedBreadcrumbPath = selectedPathStorageInfo.LocalPathFullName;
            SelectedBreadcrumbRootPath = selectedPathStorageInfo.StorageRootDirectoryFullName;
        }

        /// <summary>
        /// Calls CreateProject on the directory and, only when the feedback has neither warnings
        /// nor errors, turns each entry of GetWarnings into a folder item; otherwise it returns
        /// null.
        /// </summary>
        private IEnumerable<PathListViewItem> GetSelectableFoldersForDirectory(string directoryFullName, ProjectStorageType projectStorageType)
        {
            var feedback = _projectFeatureService.CreateProject(directoryFullName);
            // ToList enumerates the feedback once, here, instead of each time the list is read.
            return !feedback.HasWarnings() && !feedback.HasErrors() ?
                feedback.GetWarnings().Select(x => ConvertToPathListViewItem(x, projectStorageType)).ToList()
                : null;
        }

        /// <summary>
        /// Lists the drives shown above any top-level folder, as for the breadcrumb with no path.
        /// </summary>
        private static IEnumerable<PathListViewItem> GetSelectableDrivePaths()
        {
            // IsReady drops drives with no medium, whose label and root could not be read.
            var drives = DriveInfo.GetDrives().Where(drive => drive.IsReady);
            return drives.Select(ConvertDriveToPathListViewItem).ToList();
        }

        private static PathListViewItem ConvertDriveToPathListViewItem(DriveInfo drive)
        {
            // VolumeLabel can throw for a drive that stops being readable; the empty catch then
            // leaves the label empty and the name is shown alone.
            var volumeLabel = string.Empty;
            try
            {
                if (drive.DriveType == DriveType.Network)
                    volumeLabel = StringResources.NetworkDrive;
                else
                    volumeLabel = drive.VolumeLabel;
            }
            catch (Exception)
            { }

            // For label "System" and name "C:\" this gives "System C:"; a network drive shows the
            // localized network-drive text in place of its label.
            var displayName = $"{volumeLabel} {drive.Name.TrimEnd('\\')}";

            var path = drive.Name;
            // A drive has no storage root, so its relative path is its full root path and its
            // storage type is Local.
            return new PathListViewItem()
            {
                LastOpened = null,
                PathShortName = new SearchHighlightTextViewModel(displayName),
                PathDisplayName = path,
                PathImageSourceUri = ResourceFacade.GetImageSourceUri(ImageKeyResources.ArrowImageName),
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
        }

        /// <summary>
        /// Builds a folder item for the given storage type; Dropbox types get the download icon and
        /// a display name made of the tab's prefix plus the path relative to the Dropbox root.
        /// </summary>
        private PathListViewItem ConvertToPathListViewItem(string directoryFullName, ProjectStorageType projectStorageType)
        {
            var typeImageUri = projectStorageType == ProjectStorageType.DropboxTeam
                || projectStorageType == ProjectStorageType.DropboxPersonal
                ? ResourceFacade.GetImageSourceUri(ImageKeyResources.DownloadImageName)
                : null;

            var displayName = directoryFullName;
            var pathRelativeToStorage = directoryFullName;
            var storageRootDirectoryFullName = string.Empty;

            if (projectStorageType == ProjectStorageType.DropboxTeam)
            {
                // Needs TeamDropboxNewProjectLocationDirectoryInfo to be set; when it is null this
                // line throws NullReferenceException.
                var dropboxPathRelativeToRoot = LocalDropboxPathHelper.GetDropboxRelativeToRootPathForLocalPathForDisplay(TeamDropboxNewProjectLocationDirectoryInfo.DropboxRootDirectoryFullName, directoryFullName);
                displayName = TeamDropboxProjectLocationPrefix + dropboxPathRelativeToRoot;
                pathRelativeToStorage = dropboxPathRelativeToRoot;
                storageRootDirectoryFullName = TeamDropboxNewProjectLocationDirectoryInfo.DropboxRootDirectoryFullName;
            }

            if (projectStorageType == ProjectStorageType.DropboxPersonal)
            {
                // Same as the team case, but with the personal Dropbox directory and prefix; for
                // Local the full path stays as display name and relative path.
                var dropboxPathRelativeToRoot = LocalDropboxPathHelper.GetDropboxRelativeToRootPathForLocalPathForDisplay(PersonalDropboxNewProjectLocationDirectoryInfo.DropboxRootDirectoryFullName, directoryFullName);
                displayName = PersonalDropboxProjectLocationPrefix + dropboxPathRelativeToRoot;
                pathRelativeToStorage = dropboxPathRelativeToRoot;
                storageRootDirectoryFullName = PersonalDropboxNewProjectLocationDirectoryInfo.DropboxRootDirectoryFullName;
            }

            // The short name is the last path segment, so "C:\Work\Demo" is shown as "Demo"; a
            // path ending in a separator gives an empty name.
            return new PathListViewItem()
            {
                LastOpened = null,
                PathShortName = new SearchHighlightTextViewModel(Path.GetFileName(directoryFullName)),
                PathDisplayName = displayName,
                PathImageSourceUri = ResourceFacade.GetImageSourceUri(ImageKeyResources.ArrowImageName),
                DisplayNameImageSourceUri = typeImageUri,
                PathStorageInfo = new PathStorageInfo
                {
                    LocalPathFullName = directoryFullName,
                    PathRelativeToStorageRootName = pathRelativeToStorage,
                    StorageRootDirectoryFullName = storageRootDirectoryFullName,
                    ProjectStorageType = projectStorageType,
                    IsDirectory = true
                }
            };
        }

        [SafeForDependencyAnalysis]
        public string NewProjectName
        {
            get => newProjectName;
            // The stored name is always the trimmed form, so IsCreateNewProjectButtonEnabled
            // checks the same text that will be used.
            set => newProjectName = value.TrimMultiple();
        }

        public PathListViewModel SelectableFolders
        {
            get { return selectableFoldersModel; }
            set { selectableFoldersModel = value; }
        }

        public string BreadcrumbWarningMessage
        {
            get { return _breadcrumbWarningMessage; }
            set { _breadcrumbWarningMessage = value; }
        }

        [SafeForDependencyAnalysis]
        public string NewProjectValidationWarning
        {
            get { return _newProjectValidationWarning; }
            set { _newProjectValidationWarning = value; }
        }

        public string InvalidProjectLocation
        {
            get { return invalidProjectLocation; }
            set { invalidProjectLocation = value; }
        }

        public string InvalidProjectLocationWarning
        {
            get { return _invalidProjectLocationWarning; }
            set { _invalidProjectLocationWarning = value; }
        }

        public string NewProjectCreationError
        {
            get { return newProjectCreationError; }
            set { newProjectCreationError = value; }
        }

        [SafeForDependencyAnalysis]
        public string SelectedBreadcrumbRootPath
        {
            get { return _selectedBreadcrumbRootPath; }
            set { _selectedBreadcrumbRootPath = value; }
        }

        [SafeForDependencyAnalysis]
        public string SelectedBreadcrumbPath
        {
            get { return _selectedBreadcrumbPath; }
            set { _selectedBreadcrumbPath = value; }
        }

        /// <summary>Set with the team directory (NewProjectViewModel.TabsAndLocation.cs): its root folder's name.</summary>
        public string TeamDropboxProjectLocationPrefix { get; private set; }

        public string PersonalDropboxProjectLocationPrefix { get; private set; }

        public string RelativeProjectLocationForNewTeamDropboxProject { get; private set; }

        /// <summary>
        /// Its LocalPathFullName being non-empty is the only location condition for enabling the
        /// create button.
        /// </summary>
        public PathStorageInfo ProjectLocationStorageInfo
        {
            get { return projectLocationStorageInfo; }
            set { projectLocationStorageInfo = value; }
        }

        /// <summary>
        /// Each storage keeps its own last location, so switching tabs can restore where the user
        /// was in that storage.
        /// </summary>
        public PathStorageInfo LocalProjectLocationStorageInfo
        {
            get { return localProjectLocationStorageInfo; }
            set { localProjectLocationStorageInfo = value; }
        }

        public PathStorageInfo TeamDropboxProjectLocationStorageInfo
        {
            get { return teamDropboxProjectLocationStorageInfo; }
            set { teamDropboxProjectLocationStorageInfo = value; }
        }

        public PathStorageInfo PersonalDropboxProjectLocationStorageInfo
        {
            get { return personalDropboxProjectLocationStorageInfo; }
            set { personalDropboxProjectLocationStorageInfo = value; }
        }

        /// <summary>The storage (this PC, team or personal Dropbox) of the tab that is selected.</summary>
        public ProjectStorageType ActiveProjectLocationStorageType
        {
            get { return activeProjectLocationStorageType; }
            set { activeProjectLocationStorageType = value; }
        }

        /// <summary>The template that the new project is made from.</summary>
        public Guid ActiveProjectTemplateId
        {
            get { return selectedTemplateId; }
            set { selectedTemplateId = value; }
        }

        public bool IsNewProjectValidationWarningVisible
        {
            get { return isNewProjectValidationWarningVisible; }
            set { isNewProjectValidationWarningVisible = value; }
        }

        public bool IsNewProjectSubViewVisible { get; set; }

        public string RelativeProjectLocationForNewPersonalDropboxProject { get; private set; }

        public DropboxDirectoryInfo TeamDropboxNewProjectLocationDirectoryInfo
        {
            get => teamDropboxNewProjectLocationDirectoryInfo;
            set => teamDropboxNewProjectLocationDirectoryInfo = value;
        }

        public DropboxDirectoryInfo PersonalDropboxNewProjectLocationDirectoryInfo
        {
            get => personalDropboxNewProjectLocationDirectoryInfo;
            set => personalDropboxNewProjectLocationDirectoryInfo = value;
        }

        #endregion Public properties

        #region Commands

        /// <summary>
        /// Excluded from PostSharp's automatic change notification because every read returns a new
        /// command.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public ICommand CreateNewProject
        {
            get
            {
                // BindProperty ties the command's CanExecute to changes of
                // IsCreateNewProjectButtonEnabled, so the button re-enables when name, warning or
                // location change; running it calls OpenNewProject with a null argument.
                return new RelayCommand(() => OpenNewProject(null), () => IsCreateNewProjectButtonEnabled, true)
                    .BindProperty(this, x => x.IsCreateNewProjectButtonEnabled);
            }
        }

        /// <summary>Lists the folders of the picked breadcrumb path (the drives for none).</summary>
        [IgnoreAutoChangeNotification]
        public ICommand PickBreadcrumbCommand => new RelayCommand2<string>(HandlePickedPath);

        /// <summary>Makes the named folder in the breadcrumb's folder and lists it.</summary>
        [IgnoreAutoChangeNotification]
        public ICommand CreateNewFolderCommand => new RelayCommand2<string>(CreateFolder);

        /// <summary>Lists the breadcrumb's parent folder (the drives above a drive).</summary>
        [IgnoreAutoChangeNotification]
        public ICommand BrowseUpCommand => new RelayCommand(PickParentBreadcrumb);

        /// <summary>
        /// The browse tab's command: the folder chosen in the folder dialog becomes the location,
        /// under the tab of the storage that holds it.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public ICommand BrowseForNewProjectLocationCommand => new RelayCommand(AdjustWindowForInvalidProjectLocation);

        #endregion Commands

        #region Properties

        /// <summary>
        /// The analysis attribute is needed because the getter reads other properties, including
        /// one through a null-conditional access.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool IsCreateNewProjectButtonEnabled
        {
            get
            {
                // All three must hold: for "Demo", no warning shown and "C:\Work" as location it
                // is enabled; a null ProjectLocationStorageInfo disables it.
                return IsValidProjectName(NewProjectName) && !IsNewProjectValidationWarningVisible && !string.IsNullOrEmpty(ProjectLocationStorageInfo?.LocalPathFullName);
            }
        }

        #endregion Properties

        /// <summary>
        /// Adds the two local tabs to the shared list in this order, This PC first, then Browse.
        /// </summary>
        protected override void CreateNonCloudMenuItems()
        {
            _thisPcTabMenuItem = new TabMenuListItem
            {
                Group = LocalHeader,
                Header = ThisPcHeader,
                IconSourceUri = ResourceFacade.GetImageSourceUri(ImageKeyResources.BackstageWindowsImageName)
            };
            _allCreatedTabMenuListItems.Add(_thisPcTabMenuItem);

            // Browse cannot be selected as a tab; clicking it runs the folder dialog command
            // instead.
            _browseTabMenuItem = new TabMenuListItem
            {
                Group = LocalHeader,
                Header = StringResources.Browse,
                IconSourceUri = ResourceFacade.ImageRootUri + ImageKeyResources.FolderImageName,
                CanBeSelected = false,
                Command = BrowseForNewProjectLocationCommand
            };
            // Added after This PC, so the Browse item follows it in the list.
            _allCreatedTabMenuListItems.Add(_browseTabMenuItem);
        }
    }
}
