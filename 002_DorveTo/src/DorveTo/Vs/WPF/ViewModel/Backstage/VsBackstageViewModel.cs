/*
 * A WPF view model for the application's backstage: it tracks whether the backstage is open and
 * which tab (Activate, New, Open, Settings) shows, and exposes commands for saving, undo, redo and
 * closing the project. It builds its four child page view models through a factory and hands each
 * one itself. Opening the backstage starts the layout service and resets the project; closing it
 * stops the layout service and, after short delays, returns the tab to a default that depends on
 * licensing and recent projects. Init picks the first page at start-up and opens a project file
 * given in the arguments, waiting first on observables from the child view models.
 */
namespace DorveTo.Vs.WPF.ViewModel.Backstage
{
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    using Core.Common.Domain.App;
    using Core.Common.Domain.Project;

    using Core.WPF.ViewModel.Activation;
    using Core.WPF.ViewModel.Contract;
    using Core.WPF.ViewModel.Backstage;
    using Core.WPF.ViewModel.Infrastructure;
    using Core.WPF.ViewModel.ViewModel.Backstage;

    using PostSharp.Patterns.Model;


    /// <summary>
    /// PostSharp's NotifyPropertyChanged raises PropertyChanged for the properties below, including
    /// the computed ones, when the members they read change.
    /// </summary>
    [NotifyPropertyChanged]
    internal class VsBackstageViewModel : ViewModelBase, Core.WPF.ViewModel.Backstage.IBackstageViewModelService
    {
        private readonly IAsyncCheck _applicationService;
        private readonly IAsyncInitializer2 _shutdownService;
        private readonly IStartStop _layoutService;

        private readonly IProjectService5 _projectFeatureService;
        private readonly IAsyncInitializer3 _vsProjectTemplateFeatureService;
        private readonly IProjectOperations _vsProjectFeatureService;

        private readonly IStartupService _userUndoService;

        private bool _isOpenTabSelected;
        private bool _isBackstageOpen;
        private BackstageTab _selectedBackstageTab;

        private ActivationViewModel _activationViewModel;
        private NewProjectViewModel _newProjectViewModel;
        private OpenProjectViewModel _openProjectViewModel;
        private SettingsViewModel _settingsViewModel;


        /// <summary>
        /// True only when IsInProjectRunNonBusy is true and IsInViewOnlyProject is false; for
        /// example, a running, non-busy but view-only project gives false.
        /// </summary>
        public bool IsSaveTabEnabled
        {
            get
            {
                if (IsInProjectRunNonBusy)
                {
                    return !IsInViewOnlyProject;
                }

                return false;
            }
        }

        /// <summary>
        /// Uses the same test as IsSaveTabEnabled, so the two tabs are always enabled together.
        /// </summary>
        public bool IsSaveAsTabEnabled
        {
            get
            {
                if (IsInProjectRunNonBusy)
                {
                    return !IsInViewOnlyProject;
                }

                return false;
            }
        }

        /// <summary>Opening the backstage resets the project view; closing it clears the pages.</summary>
        public bool IsBackstageOpen
        {
            get => _isBackstageOpen;
            set
            {
                // The equality check keeps a repeated assignment of the same value from starting
                // the layout service or resetting the project again.
                if (_isBackstageOpen == value)
                {
                    return;
                }

                _isBackstageOpen = value;
                HandleBackstageOpenChanged(value);
            }
        }

        public BackstageTab SelectedBackstageTab
        {
            get => _selectedBackstageTab;
            set
            {
                // Leaving the settings page saves the proxy settings edited there.
                if (_selectedBackstageTab == BackstageTab.Settings && value != BackstageTab.Settings)
                {
                    // The null-conditional does not cover ProxySettingsViewModel, so that property
                    // must be non-null while a settings view model exists.
                    _settingsViewModel?.ProxySettingsViewModel.HandleProxySettingsClosed();
                }

                _selectedBackstageTab = value;
            }
        }

        public bool IsOpenTabSelected
        {
            get => _selectedBackstageTab == BackstageTab.Open;
            // Assigning false does nothing, and assigning true writes the field directly, so the
            // settings-leaving step in SelectedBackstageTab is not run here.
            set
            {
                if (value)
                {
                    _selectedBackstageTab = BackstageTab.Open;
                }
            }
        }

        public ActivationViewModel ActivationViewModel => _activationViewModel;

        public NewProjectViewModel NewProjectViewModel => _newProjectViewModel;

        public OpenProjectViewModel OpenProjectViewModel => _openProjectViewModel;

        public SettingsViewModel SettingsViewModel => _settingsViewModel;

        /// <summary>
        /// Each read of these expression-bodied properties builds a new RelayCommand; the PostSharp
        /// attribute keeps them out of automatic change notification.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public RelayCommand SaveProject => new RelayCommand(
            ExecuteSaveProject,
            CanSaveProject).BindProperty(this, x => x.IsInProjectRunNonBusy);

        [IgnoreAutoChangeNotification]
        public RelayCommand Undo => new RelayCommand(
            ExecuteUndo,
            CanUndo).BindProperty(this, x => x.IsInProjectRunNonBusy);

        [IgnoreAutoChangeNotification]
        public RelayCommand Redo => new RelayCommand(
            ExecuteRedo,
            CanRedo).BindProperty(this, x => x.IsInProjectRunNonBusy);

        [IgnoreAutoChangeNotification]
        public RelayCommand SaveProjectAs => new RelayCommand(
            ExecuteSaveProjectAs,
            CanSaveProjectAs).BindProperty(this, x => x.IsInProjectRunNonBusy);

        [IgnoreAutoChangeNotification]
        public RelayCommand SaveProjectAsTemplate => new RelayCommand(
            ExecuteSaveProjectAsTemplate,
            CanSaveProjectAsTemplate).BindProperty(this, x => x.IsInProjectRunNonBusy);

        [IgnoreAutoChangeNotification]
        public RelayCommand ShowNewProject => new RelayCommand(
            ExecuteShowNewProject,
            CanShowNewProject).BindProperty(this, x => x.IsAppLicensedNonBusy);

        [IgnoreAutoChangeNotification]
        public RelayCommand ShowOpenProject => new RelayCommand(
            ExecuteShowOpenProject,
            CanShowOpenProject).BindProperty(this, x => x.IsAppLicensedNonBusy);

        [IgnoreAutoChangeNotification]
        public RelayCommand CloseProject => new RelayCommand(
            ExecuteCloseProject,
            CanCloseProject).BindProperty(this, x => x.IsInProjectRunNonBusy);

        /// <summary>
        /// Always executable; it resets the page and validation text without opening or closing the
        /// backstage.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public RelayCommand HandleBackstageOpenedByRibbonTabClick => new RelayCommand(
            () => SetBackstageToDefaultView(),
            () => true);


        public VsBackstageViewModel(
            IViewModelObservables viewModelObservables,
            IAsyncCheck applicationService,
            IAsyncInitializer2 shutdownService,
            IStartStop layoutService,
            IProjectService5 projectFeatureService,
            IViewModelFactory viewModelFactory,
            IAsyncInitializer3 vsProjectTemplateFeatureService,
            IProjectOperations vsProjectFeatureService,
            IStartupService userUndoService)
            : base(viewModelObservables, true)
        {
            _applicationService = applicationService;
            _shutdownService = shutdownService;
            _layoutService = layoutService;

            _projectFeatureService = projectFeatureService;
            _vsProjectTemplateFeatureService = vsProjectTemplateFeatureService;
            _vsProjectFeatureService = vsProjectFeatureService;

            _userUndoService = userUndoService;


            // Each child view model receives this instance, and all four are created here, so the
            // fields are set before Init or any command runs.
            _activationViewModel = viewModelFactory.CreateActivationViewModel(this);
            _newProjectViewModel = viewModelFactory.CreateNewProjectViewModel(this);
            _openProjectViewModel = viewModelFactory.CreateOpenProjectViewModel(this);
            _settingsViewModel = viewModelFactory.CreateSettingsViewModel(this);
        }


        /// <summary>
        /// Runs at start-up; an unlicensed app shows the activation page and returns before any
        /// project path in the arguments is looked at.
        /// </summary>
        public async Task Init(DorveToApplicationArguments arguments)
        {
            if (!IsAppLicensed)
            {
                ShowActivatePane();

                return;
            }

            // Only the first value of each observable is awaited, so later changes do not affect
            // the start-up choice.
            var mustShowBackstage = await _activationViewModel.MustShowActivationPaneObservable.FirstAsync();

            if (mustShowBackstage)
            {
                ShowActivatePane();
            }
            else if (string.IsNullOrEmpty(arguments.ProjectFileFullName))
            {
                // With no project path given, the backstage opens on Open if there are recent
                // projects to open and on New otherwise.
                var hasAnyRecentProject = await _openProjectViewModel.HasOpenableProjectsObservable.FirstAsync();

                if (hasAnyRecentProject)
                {
                    IsBackstageOpen = true;
                    SelectedBackstageTab = BackstageTab.Open;
                }
                else
                {
                    IsBackstageOpen = true;
                    SelectedBackstageTab = BackstageTab.New;
                }
            }


            // opening file through open with and double click on the file
            if (!string.IsNullOrEmpty(arguments.ProjectFileFullName))
            {
                // This block also runs after the activation pane was shown above; the project is
                // opened only once the cloud storage connection reports it is initialized.
                await _openProjectViewModel.CloudStorageConnectionInitializedObservable.FirstAsync();

                // All three extra arguments must be non-null to open through the project
                // operations service with a state, DEM and ortho file; if any is null, only the
                // project file is opened.
                if (arguments.DemToAddFileFullName != null && arguments.OrthoToAddFileFullName != null && arguments.StateNameToAdd != null)
                {
                    await _openProjectViewModel.OpenProject(
                        () => _vsProjectFeatureService.OpenProjectFromPath(
                            arguments.ProjectFileFullName,
                            arguments.StateNameToAdd,
                            arguments.DemToAddFileFullName,
                            arguments.OrthoToAddFileFullName));
                }
                else
                {
                    await _openProjectViewModel.OpenProject(
                        () => _projectFeatureService.OpenFromPath(arguments.ProjectFileFullName));
                }
            }
        }

        /// <summary>
        /// Opens the backstage on the Open tab, then asks the open-project page to switch to its
        /// connections sub-tab.
        /// </summary>
        public void OpenConnectionsPane()
        {
            IsBackstageOpen = true;
            IsOpenTabSelected = true;

            _openProjectViewModel.SelectConnectionsTab();
        }


        /// <summary>
        /// The backstage is opened and moved to Settings before the settings page is told which
        /// template to rename.
        /// </summary>
        public void StartRenamingProjectTemplateInSettings(Guid projectTemplateId, bool isRenaming)
        {
            IsBackstageOpen = true;
            SelectedBackstageTab = BackstageTab.Settings;
            _settingsViewModel.StartRenamingProjectTemplate(projectTemplateId, isRenaming);
        }

        public void OpenProxySettings()
        {
            IsBackstageOpen = true;
            SelectedBackstageTab = BackstageTab.Settings;
        }

        /// <summary>The backstage closes before the action runs.</summary>
        private void CloseBackstageAndDo(Action action)
        {
            // Setting the flag starts HandleBackstageOpenChanged, which is async void, so the
            // action runs while the closing delays are still pending.
            IsBackstageOpen = false;
            action();
        }

        private void ClearBackstageValidationMessages()
        {
            _newProjectViewModel.NewProjectValidationWarning = string.Empty;
        }

        private async Task CloseCurrentProject()
        {
            await _projectFeatureService.LoadSettingsAsync();
        }

        /// <summary>
        /// As async void, callers cannot await this, and an exception thrown after an await is not
        /// returned to the property setter.
        /// </summary>
        private async void HandleBackstageOpenChanged(bool isBackstageOpen)
        {
            if (isBackstageOpen)
            {
                _layoutService.Start();

                await _projectFeatureService.ResetProjectAsync();
            }
            else
            {
                await HandleClosedBackstageAsync();
            }
        }

        private async Task HandleClosedBackstageAsync()
        {
            // Closing the backstage leaves the settings page too.
            _settingsViewModel?.ProxySettingsViewModel.HandleProxySettingsClosed();

            // This delay makes closing backstage animation much more smooth
            await Task.Delay(100);

            // 100 ms after closing the layout service stops, and 200 ms after that (300 ms in all)
            // the default tab and cleared validation are applied.
            _layoutService.Stop();

            await Task.Delay(200);

            // Clearing validation when Backstage is not visible peak
            SetBackstageToDefaultView();
        }

        /// <summary>
        /// Unlicensed goes to Activate; licensed goes to Open when the unfiltered recent-project
        /// list has any item, and to New when it is empty or null.
        /// </summary>
        private void SetBackstageToDefaultView()
        {
            ClearBackstageValidationMessages();

            if (IsAppLicensed)
            {
                if (_openProjectViewModel.AllRecentProjects.NonFilteredItemsTyped?.Any() == true)
                {
                    SelectedBackstageTab = BackstageTab.Open;
                }
                else
                {
                    SelectedBackstageTab = BackstageTab.New;
                }
            }
            else
            {
                SelectedBackstageTab = BackstageTab.Activate;
            }
        }

        private async void SaveProjectAsInternal()
        {
            // Called through CloseBackstageAndDo, so this 250 ms wait starts after the backstage
            // was told to close.
            await Task.Delay(250);

            var projectFile = await _projectFeatureService.ReadProjectAuthor();

            // A null or empty result ends the operation without saving.
            if (string.IsNullOrEmpty(projectFile))
            {
                return;
            }

            await _projectFeatureService.SaveProjectAs(projectFile);
        }

        private void ShowActivateTab()
        {
            ShowActivatePane();
        }

        /// <summary>
        /// The open project's close checks (its unsaved changes among them) run first, as closing
        /// it does; one that cancels keeps the application open.
        /// </summary>
        public async Task<bool> ExitApplication()
        {
            // A true flag from LoadSettingsAsync cancels the exit and returns false without
            // calling the application check.
            if ((await _projectFeatureService.LoadSettingsAsync()).GetFlag())
            {
                return false;
            }

            return await _applicationService.CheckAsync();
        }

        /// <summary>
        /// Unloads the 3D view, then shuts the application down.
        /// </summary>
        public Task ShutdownApplication()
        {
            return _shutdownService.InitializeAsync();
        }

        private void CloseBackstage()
        {
            IsBackstageOpen = false;
        }


        private void ShowActivatePane()
        {
            IsBackstageOpen = true;
            SelectedBackstageTab = BackstageTab.Activate;
        }

        private void HandleCtrlNPressed()
        {
            IsBackstageOpen = true;
            SelectedBackstageTab = BackstageTab.New;
        }

        /// <summary>
        /// Passing false closes the backstage and leaves the selected tab unchanged; true opens it
        /// on New.
        /// </summary>
        public void SelectionChanged(bool showNewTab)
        {
            IsBackstageOpen = showNewTab;
            if (showNewTab)
            {
                SelectedBackstageTab = BackstageTab.New;
            }
        }

        /// <summary>
        /// Same pattern as SelectionChanged, but for the Open tab.
        /// </summary>
        public void ShowOpenTab(bool shopOpenTab)
        {
            IsBackstageOpen = shopOpenTab;
            if (shopOpenTab)
            {
                SelectedBackstageTab = BackstageTab.Open;
            }
        }

        private async void ExecuteSaveProject()
        {
            var response = await _projectFeatureService.SaveActiveProjectAsync();

            // A save that returns warnings falls through to a fresh SaveProjectAs command, which
            // closes the backstage and saves under a new name; a save without warnings just closes
            // the backstage.
            if (response.HasWarnings())
            {
                SaveProjectAs.RunExecute();
            }
            else
            {
                IsBackstageOpen = false;
            }
        }

        private bool CanSaveProject()
        {
            return IsInProjectRunNonBusy;
        }

        private bool CanUndo()
        {
            return IsInProjectRunNonBusy;
        }

        /// <summary>
        /// Undo and redo call the two different methods of the same service: InitializeAsync for
        /// undo, ShutdownAsync for redo.
        /// </summary>
        private async void ExecuteUndo()
        {
            await _userUndoService.InitializeAsync();
        }

        private bool CanRedo()
        {
            return IsInProjectRunNonBusy;
        }

        private async void ExecuteRedo()
        {
            await _userUndoService.ShutdownAsync();
        }

        private void ExecuteSaveProjectAs()
        {
            CloseBackstageAndDo(SaveProjectAsInternal);
        }

        private bool CanSaveProjectAs()
        {
            return IsInProjectRunNonBusy;
        }

        private async void ExecuteSaveProjectAsTemplate()
        {
            await _vsProjectTemplateFeatureService.InitializeAsync();
        }

        private bool CanSaveProjectAsTemplate()
        {
            return IsInProjectRunNonBusy;
        }

        private void ExecuteShowNewProject()
        {
            IsBackstageOpen = true;
            SelectedBackstageTab = BackstageTab.New;
        }

        private bool CanShowNewProject()
        {
            return IsAppLicensedNonBusy;
        }

        private void ExecuteShowOpenProject()
        {
            IsBackstageOpen = true;
            SelectedBackstageTab = BackstageTab.Open;
        }

        private bool CanShowOpenProject()
        {
            return IsAppLicensedNonBusy;
        }

        /// <summary>
        /// The backstage closes first; the project close is not awaited by the caller because the
        /// action is passed as a plain Action.
        /// </summary>
        private void ExecuteCloseProject()
        {
            CloseBackstageAndDo(async () => await CloseCurrentProject());
        }

        private bool CanCloseProject()
        {
            return IsInProjectRunNonBusy;
        }
    }
}
