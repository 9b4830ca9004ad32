using System;
using DorveTo.Core.WPF.ViewModel.Activation;
using DorveTo.Core.WPF.ViewModel.Backstage;
using DorveTo.Core.WPF.ViewModel.ViewModel.Backstage;

namespace DorveTo.Vs.WPF.ViewModel.Backstage
{
    /// <summary>
    /// Takes the pages from the container and gives the New and Open pages the backstage's way of
    /// showing (true) or closing (false) them.
    /// </summary>
    internal sealed class ViewModelFactory : IViewModelFactory
    {
        private readonly Func<ActivationViewModel> _activationViewModelFactory;
        private readonly Func<NewProjectViewModel> _newProjectViewModelFactory;
        private readonly Func<OpenProjectViewModel> _openProjectViewModelFactory;
        private readonly Func<SettingsViewModel> _settingsViewModelFactory;

        public ViewModelFactory(Func<ActivationViewModel> activationViewModelFactory, Func<NewProjectViewModel> newProjectViewModelFactory,
            Func<OpenProjectViewModel> openProjectViewModelFactory, Func<SettingsViewModel> settingsViewModelFactory)
        {
            _activationViewModelFactory = activationViewModelFactory;
            _newProjectViewModelFactory = newProjectViewModelFactory;
            _openProjectViewModelFactory = openProjectViewModelFactory;
            _settingsViewModelFactory = settingsViewModelFactory;
        }

        public ActivationViewModel CreateActivationViewModel(IBackstageViewModelService backstageViewModelService)
        {
            return _activationViewModelFactory();
        }

        public NewProjectViewModel CreateNewProjectViewModel(IBackstageViewModelService backstageViewModelService)
        {
            var newProjectViewModel = _newProjectViewModelFactory();
            newProjectViewModel.ShowBackstageTab = backstageViewModelService.SelectionChanged;
            return newProjectViewModel;
        }

        public OpenProjectViewModel CreateOpenProjectViewModel(IBackstageViewModelService backstageViewModelService)
        {
            var openProjectViewModel = _openProjectViewModelFactory();
            openProjectViewModel.ShowBackstageTab = backstageViewModelService.ShowOpenTab;
            return openProjectViewModel;
        }

        public SettingsViewModel CreateSettingsViewModel(IBackstageViewModelService backstageViewModelService)
        {
            return _settingsViewModelFactory();
        }
    }
}
