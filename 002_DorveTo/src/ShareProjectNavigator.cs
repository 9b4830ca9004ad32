/*
 * Opens the share-project dialog when activated, building a fresh view model from the stored
 * permission validator and project feature service.
 */
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.ViewModel.ShareProject;
using DorveTo.Vs.WPF.View.CloudStorage;

sealed class ShareProjectNavigator : IActivatable2
{
    private readonly IDialogService2 _dialogService;
    private readonly IAccessPermissionValidator _accessPermissionValidator;
    private readonly DropboxProjectFeatureService _projectFeatureService;

    public ShareProjectNavigator(IDialogService2 dialogService, IAccessPermissionValidator accessPermissionValidator, DropboxProjectFeatureService projectFeatureService)
    {
        _dialogService = dialogService;
        _accessPermissionValidator = accessPermissionValidator;
        _projectFeatureService = projectFeatureService;
    }

    /// <summary>
    /// A new view model is created for every activation, so no dialog state carries over between
    /// openings.
    /// </summary>
    void IActivatable2.Activate() => _dialogService.ShowDialog<ShareProjectView>(
                MessageResources.ShareProject_ShareProject,
                new ShareProjectViewModel(_projectFeatureService, _accessPermissionValidator));
}
