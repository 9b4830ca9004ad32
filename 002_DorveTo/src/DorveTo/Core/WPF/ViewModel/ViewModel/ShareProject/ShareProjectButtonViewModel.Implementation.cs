/*
 * Backs a share button whose visibility follows project storage and whose command opens the share
 * view. The constructor subscribes to storage info, so each emitted value updates
 * IsShareButtonVisible; the command is enabled only while IsInProjectRunNonBusy is true.
 */
using System;
using System.Windows.Input;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.ShareProject
{
    [PostSharp.Patterns.Model.NotifyPropertyChanged]
    internal partial class ShareProjectButtonViewModel : ViewModelBase
    {
        private readonly IActivatable2 _shareProjectViewService;

        /// <summary>
        /// Shows the share button while the open project is kept in Dropbox.
        /// </summary>
        public ShareProjectButtonViewModel(IViewModelObservables viewModelObservables, IActivatable2 shareProjectViewService,
            IProjectStorageState projectStorageState)
            : base(viewModelObservables, true)
        {
            _shareProjectViewService = shareProjectViewService;
            // A null info hides the button, as does Local storage; any other storage type shows
            // it.
            projectStorageState.ObserveStorageInfo()
                .Subscribe(info => OnIsShareProjectSupportedAndGeoTagAssigned(
                    info != null && info.ProjectStorageType != DorveTo.Core.Common.Domain.Storage.ProjectStorageType.Local));
        }

        public bool IsShareButtonVisible { get; set; }

        /// <summary>
        /// Excluded from PostSharp's automatic change notification, since the getter builds a fresh
        /// command rather than storing state.
        /// </summary>
        [PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
        public ICommand OpenShareProjectViewCommand
        {
            get
            {
                // Each read creates a new RelayCommand bound to IsInProjectRunNonBusy, whose value
                // the can-execute check also returns.
                return PropertyBindingExtensions.BindProperty(
                    new RelayCommand(ShowShareProjectView, CanExecuteShareProjectCommand),
                    this, x => x.IsInProjectRunNonBusy);
            }
        }

        private void OnIsShareProjectSupportedAndGeoTagAssigned(bool isRunningCloudStorageProject)
        {
            IsShareButtonVisible = isRunningCloudStorageProject;
        }

        private void ShowShareProjectView()
        {
            _shareProjectViewService.Activate();
        }

        private bool CanExecuteShareProjectCommand()
        {
            return IsInProjectRunNonBusy;
        }
    }
}
