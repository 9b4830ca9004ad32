using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Core.WPF.ViewModel.PreprocessList;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using DorveTo.Core.WPF.ViewModel.WindowTitle;
using DorveTo.Vs.WPF.ViewModel.Backstage;
using DorveTo.Vs.WPF.ViewModel.ProjectContent;

namespace DorveTo.Vs.WPF.ViewModel.Main
{
    // This view-model matches the application's root identity with a top-level application interface, and contains the autonomous top-level behavior of the application.
    [NotifyPropertyChanged]
    partial class VsMainViewModel : ViewModelBase
    {
        public RibbonViewModel RibbonViewModel => _RibbonViewModel;

        /// <summary>
        /// Outside a project run the full wallpaper sits on layer 3 and covers the layout; inside
        /// one it drops to layer 1.
        /// </summary>
        public int FullWallpaperZIndex => IsInProjectRun ? 1 : 3;

        /// <summary>
        /// A zero width collapses the viewport column when no project is open; Auto lets it size to
        /// content.
        /// </summary>
        public GridLength ViewportWidth => IsInProjectRun ? GridLength.Auto : new GridLength(0);

        public GridLength ProjectViewAndViewportWidth => IsInProjectRun ? GridLength.Auto : new GridLength(0);

        /// <summary>
        /// Lifts the viewport wallpaper to layer 3 only while a project is open and the canvas is
        /// hidden; otherwise it sits at 1.
        /// </summary>
        public int ViewportWallpaperZIndex => IsInProjectRunWithoutCanvas ? 3 : 1;

        public ItemInfoDisplayViewModel ItemInfoDisplayViewModel => _ItemInfoDisplayViewModel;

        public TerrainStateBarViewModel TerrainStateBarViewModel => _TerrainStateBarViewModel;

        public WindowTitleViewModel WindowTitleViewModel => _WindowTitleViewModel;

        public VsBackstageViewModel BackstageViewModel => _BackstageViewModel;

        public VsStatusBarViewModel FooterBarViewModel => _FooterBarViewModel;

        public PreprocessBoxListViewModel PreprocessListViewModel => _PreprocessListViewModel;

        public ProfileLineViewModel ProfileLineViewModel => _ProfileLineViewModel;

        public ProjectContentViewModel ProjectContentViewModel => _ProjectContentViewModel;

        public MaterialViewModel MaterialViewModel => _MaterialViewModel;

        public ToastNotificationViewModel ToastNotificationViewModel => _ToastNotificationViewModel;

        /// <seealso cref="IsBusyImporting" />
        public bool IsDragDropAllowedOnDropZone => IsInProjectRunNonBusy && !IsBusyImporting && !IsInViewOnlyProject;

        /// <summary>
        ///   <para>View-model for the <see cref="RibbonViewModel" /> component of this window.</para>
        /// </summary>
        RibbonViewModel _RibbonViewModel;

        bool _IsInProjectRun;

        bool _IsCanvasVisible;

        readonly ItemInfoDisplayViewModel _ItemInfoDisplayViewModel;

        /// <summary>
        ///   <para>The view-model for the large application-wide terrain state bar.</para>
        /// </summary>
        readonly TerrainStateBarViewModel _TerrainStateBarViewModel;

        /// <summary>
        ///   <para>View-model for the interface's root server window title string.</para>
        /// </summary>
        readonly WindowTitleViewModel _WindowTitleViewModel;

        /// <summary>
        ///   <para>View-model for the app interface's backstage page that occupies the majority of the screens' space and is a
        /// full-form substitute for the project-related interface.</para>
        /// </summary>
        readonly VsBackstageViewModel _BackstageViewModel;

        /// <summary>
        ///   <para>View-model for the <see cref="VsStatusBarViewModel" /> component of this window.</para>
        /// </summary>
        readonly VsStatusBarViewModel _FooterBarViewModel;

        /// <summary>
        ///   <para>View-model for the preprocess box tab-strip at the left sidebar panel.</para>
        /// </summary>
        readonly PreprocessBoxListViewModel _PreprocessListViewModel;

        /// <summary>
        ///   <para>Thew view-model for the <i>profile line centering</i> user interface, that rests atop the Cartesian viewport
        /// and accepts user input for adjusting the horizontal working profile line.</para>
        /// </summary>
        readonly ProfileLineViewModel _ProfileLineViewModel;

        readonly ProjectContentViewModel _ProjectContentViewModel;

        readonly MaterialViewModel _MaterialViewModel;

        /// <summary>
        ///   <para>The view-model for the non-dialog popup alert.</para>
        /// </summary>
        readonly ToastNotificationViewModel _ToastNotificationViewModel;

        bool _IsBusyImporting;

        readonly ImportService _importService;

        readonly IAsyncToggle2 _projectViewComponentsFeatureService;

        /// <summary>
        /// Shows the profile view and the material editor as the project view's components report
        /// them, and stops drawing the selection set when a project starts closing.
        /// </summary>
        public VsMainViewModel(
            IViewModelObservables viewModelObservables,
            RibbonViewModel ribbonViewModel,
            ItemInfoDisplayViewModel itemInfoDisplayViewModel,
            TerrainStateBarViewModel terrainStateBarViewModel,
            WindowTitleViewModel windowTitleViewModel,
            VsBackstageViewModel backstageViewModel,
            VsStatusBarViewModel footerBarViewModel,
            PreprocessBoxListViewModel preprocessListViewModel,
            ProfileLineViewModel profileLineViewModel,
            ProjectContentViewModel projectContentViewModel,
            MaterialViewModel materialViewModel,
            ToastNotificationViewModel toastNotificationViewModel,
            ImportService importService,
            IAsyncToggle2 projectViewComponentsFeatureService,
            IObservableFlags projectViewComponentsObservables)
            : base(viewModelObservables, true)
        {
            _RibbonViewModel = ribbonViewModel;
            _ItemInfoDisplayViewModel = itemInfoDisplayViewModel;
            _TerrainStateBarViewModel = terrainStateBarViewModel;
            _WindowTitleViewModel = windowTitleViewModel;
            _BackstageViewModel = backstageViewModel;
            _FooterBarViewModel = footerBarViewModel;
            _PreprocessListViewModel = preprocessListViewModel;
            _ProfileLineViewModel = profileLineViewModel;
            _ProjectContentViewModel = projectContentViewModel;
            _MaterialViewModel = materialViewModel;
            _ToastNotificationViewModel = toastNotificationViewModel;
            _importService = importService;
            _projectViewComponentsFeatureService = projectViewComponentsFeatureService;

            projectViewComponentsObservables.ObserveVisible().Subscribe(ShowProfileLineViewModel);
            projectViewComponentsObservables.ObserveBusy().Subscribe(ShowMaterialEditor);
        }

        public bool IsBusyImporting
        {
            get => _IsBusyImporting;
            private set => _IsBusyImporting = value;
        }

        public bool IsProfileLineViewVisible { get; private set; }

        public bool IsMaterialEditorVisible { get; private set; }

        /// <summary>Picks files in the file browser and imports them into the open project.</summary>
        public ICommand ImportCommand => new RelayCommand(ProjectContentViewModelProjectLifetimeOpen);

        /// <summary>Imports the files dropped on the middle view.</summary>
        public async void OnDragAndDrop(string[] files) => await _importService.ImportAsync(files);

        /// <summary>A closing project no longer draws its selection set.</summary>
        protected override void ResetToDefaultForIdleMode() => ProjectContentViewModelProjectLifetimeBeginClose();

        void ShowProfileLineViewModel(bool show) => IsProfileLineViewVisible = show;

        void ShowMaterialEditor(bool show) => IsMaterialEditorVisible = show;

        /// <summary>
        /// Async void, so the caller does not await it and cannot observe when the import finishes.
        /// </summary>
        async void ProjectContentViewModelProjectLifetimeOpen()
        {
            // Set before awaiting so IsDragDropAllowedOnDropZone turns false while the user is
            // choosing properties.
            IsBusyImporting = true;

            IReadOnlyCollection<string> properties = await _importService.GetPropertiesToImportBySelection();

            try
            {
                // An empty selection skips the import, so nothing is imported when the user picks no
                // properties.
                if (properties.Any()) await _importService.ImportAsync(properties);
            }
            finally
            {
                // The busy flag covers both the selection step and the import itself, so the drop
                // zone opens again once the import ends.
                IsBusyImporting = false;
            }
        }

        /// <summary>
        /// Turns selection-set rendering off once the project starts closing.
        /// </summary>
        async void ProjectContentViewModelProjectLifetimeBeginClose() => await _projectViewComponentsFeatureService.RenderSelectionSetAsync(false);
    }
}
