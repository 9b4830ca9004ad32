/*
 * Keeps two show flags (material editor and profile view) and one allow flag for the project view
 * in step with a feature service. Values pushed by three observables are written into the
 * properties inside a propagation scope. Values set by the user, and the toggle commands, go to
 * the service asynchronously. The status bar image URIs are derived from the two show flags.
 */
using System;
using System.Windows.Input;
using PostSharp.Patterns.Contracts;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// ViewModel View pertaining to displaying the different components that make up the project view.
    /// </summary>
    [NotifyPropertyChanged]
    internal partial class ProjectViewComponentsViewModel : ViewModelBase
    {
        private readonly IAsyncToggle2 _projectViewComponentsFeatureService;
        /// <summary>
        /// Checked by both Set methods before they call the service; the Update methods pass it to
        /// NoPropertyChangedPropagationScope.Activate around their assignments.
        /// </summary>
        private readonly PropagationFlag _mustPropagateChangesToService = true;

        private bool _showMaterialEditor_p;
        private bool _showProfileView_p;
        private bool _allowShowMaterialEditor_p;

        /// <summary>
        /// Derived from ShowMaterialEditor: true gives the on image under
        /// ResourceFacade.ImageRootUri, false the -Off image.
        /// </summary>
        [SafeForDependencyAnalysis] public string MaterialEditorStatusBarImageSourceUri => ShowMaterialEditor ? ResourceFacade.ImageRootUri + @"material_Editor.png" : ResourceFacade.ImageRootUri + @"material_Editor-Off.png";

        /// <summary>
        /// Same pattern as above, driven by ShowProfileView.
        /// </summary>
        [SafeForDependencyAnalysis] public string ProfileViewStatusBarImageSourceUri => ShowProfileView ? ResourceFacade.ImageRootUri + @"Profile_View.png" : ResourceFacade.ImageRootUri + @"Profile_View-Off.png";

        /// <summary>
        /// Follows the feature service: each value it reports is shown without being sent back.
        /// </summary>
        public ProjectViewComponentsViewModel(IViewModelObservables viewModelObservables, IAsyncToggle2 projectViewComponentsFeatureService,
            IObservableFlags projectViewComponentsObservables)
            : base(viewModelObservables, true)
        {
            _projectViewComponentsFeatureService = projectViewComponentsFeatureService;
            // Each stream feeds one handler: enabled goes to the allow flag, busy to the material
            // editor flag, visible to the profile view flag.
            projectViewComponentsObservables.ObserveEnabled().Subscribe(AllowShowMaterialEditorChanged);
            projectViewComponentsObservables.ObserveBusy().Subscribe(UpdateShowMaterialEditorProperty);
            projectViewComponentsObservables.ObserveVisible().Subscribe(UpdateShowProfileViewProperty);
        }

        public bool ShowProfileView
        {
            get => _showProfileView_p;
            // The field is stored before the service call starts, so the getter already returns
            // the new value while that update is still being awaited.
            set
            {
                _showProfileView_p = value;
                SetShowProfileView(value);
            }
        }

        public bool ShowMaterialEditor
        {
            get => _showMaterialEditor_p;
            set
            {
                _showMaterialEditor_p = value;
                SetShowMaterialEditor(value);
            }
        }

        public bool AllowShowMaterialEditor
        {
            get => _allowShowMaterialEditor_p;
            private set => _allowShowMaterialEditor_p = value;
        }

        /// <summary>
        /// A new RelayCommand is built on every read of this property.
        /// </summary>
        public ICommand ToggleShowMaterialEditorCommand => new RelayCommand(ToggleShowMaterialEditor);

        public ICommand ToggleShowProfileViewCommand => new RelayCommand(ToggleShowProfileView);

        /// <summary>
        /// Being async void, this returns to the setter at the first await, before the service
        /// update completes.
        /// </summary>
        private async void SetShowProfileView(bool showProfileView)
        {
            if (_mustPropagateChangesToService) await _projectViewComponentsFeatureService.UpdateShowProfileView(showProfileView);
        }

        private async void SetShowMaterialEditor(bool showMaterialEditor)
        {
            if (_mustPropagateChangesToService) await _projectViewComponentsFeatureService.UpdateShowMaterialEditor(showMaterialEditor);
        }

        #region Observe/Update Applicable ViewModel Properties

        #region Observe/Update ShowProfileView

        private void UpdateShowProfileViewProperty(bool show)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this)) ShowProfileView = show;
        }

        #endregion

        #region Observe/Update ShowMaterialEditor

        private void UpdateShowMaterialEditorProperty(bool show)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this)) ShowMaterialEditor = show;
        }

        /// <summary>
        /// Turning the allow flag off also clears ShowMaterialEditor under the same scope; turning
        /// it on leaves the current show value unchanged.
        /// </summary>
        private void AllowShowMaterialEditorChanged(bool show)
        {
            AllowShowMaterialEditor = show;
            if (!AllowShowMaterialEditor)
                using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
                    ShowMaterialEditor = false;
        }

        #endregion

        #endregion

        /// <summary>
        /// Sends the negated current value but does not set ShowMaterialEditor here; the property
        /// changes only through its setter or when the busy stream reports a value.
        /// </summary>
        private async void ToggleShowMaterialEditor()
        {
            await _projectViewComponentsFeatureService.UpdateShowMaterialEditor(!ShowMaterialEditor);
        }

        /// <summary>
        /// Same as above for the profile view, with the property updated through the visible
        /// stream.
        /// </summary>
        private async void ToggleShowProfileView()
        {
            await _projectViewComponentsFeatureService.UpdateShowProfileView(!ShowProfileView);
        }
    }
}
