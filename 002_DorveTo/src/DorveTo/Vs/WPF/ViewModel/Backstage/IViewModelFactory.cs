using DorveTo.Core.WPF.ViewModel.Activation;
using DorveTo.Core.WPF.ViewModel.Backstage;
using DorveTo.Core.WPF.ViewModel.ViewModel.Backstage;

namespace DorveTo.Vs.WPF.ViewModel.Backstage
{
    /// <summary>Makes the backstage's pages, each joined to the backstage that shows it.</summary>
    internal interface IViewModelFactory
    {
        ActivationViewModel CreateActivationViewModel(IBackstageViewModelService backstageViewModelService);

        NewProjectViewModel CreateNewProjectViewModel(IBackstageViewModelService backstageViewModelService);

        OpenProjectViewModel CreateOpenProjectViewModel(IBackstageViewModelService backstageViewModelService);

        SettingsViewModel CreateSettingsViewModel(IBackstageViewModelService backstageViewModelService);
    }
}
