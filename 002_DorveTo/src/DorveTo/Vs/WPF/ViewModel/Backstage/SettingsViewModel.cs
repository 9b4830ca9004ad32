using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.WPF.ViewModel.Backstage;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Core.WPF.ViewModel.ViewModel.Backstage;

namespace DorveTo.Vs.WPF.ViewModel.Backstage
{
    /// <summary>
    /// The backstage's settings page: the project templates (rename, delete), the company logo
    /// (browse, drop, remove), the graphics quality and the proxy.
    /// </summary>
    [NotifyPropertyChanged]
    internal class SettingsViewModel : ViewModelBase
    {
        private readonly IProjectService _projectTemplateFeatureService;
        private readonly IValidationSession _companyLogoService;

        public SettingsViewModel(IViewModelObservables viewModelObservables, IProjectService projectTemplateFeatureService,
            IValidationSession companyLogoService, GraphicsSettingsViewModel graphicsSettingsViewModel,
            ProxySettingsViewModel proxySettingsViewModel)
            : base(viewModelObservables, true)
        {
            _projectTemplateFeatureService = projectTemplateFeatureService;
            _companyLogoService = companyLogoService;
            GraphicsSettingsViewModel = graphicsSettingsViewModel;
            ProxySettingsViewModel = proxySettingsViewModel;

            projectTemplateFeatureService.ProjectNamesStream().Subscribe(templates =>
            {
                ProjectTemplates.Clear();
                foreach (var template in templates)
                {
                    ProjectTemplates.Add(new ProjectTemplateListItem(projectTemplateFeatureService, template.Item1, template.Item2)
                    {
                        ProjectTemplateName = template.Item2
                    });
                }
            });
            companyLogoService.ObserveMessage().Subscribe(logoPath => CompanyLogoPath = logoPath);
            companyLogoService.ObserveIsValid().Subscribe(canBrowse => CanBrowseCompanyLogo = canBrowse);
        }

        public GraphicsSettingsViewModel GraphicsSettingsViewModel { get; }

        public ProxySettingsViewModel ProxySettingsViewModel { get; }

        public ObservableCollection<ProjectTemplateListItem> ProjectTemplates { get; } = new ObservableCollection<ProjectTemplateListItem>();

        /// <summary>The file of the company logo; empty when there is none.</summary>
        public string CompanyLogoPath { get; private set; }

        public bool CanBrowseCompanyLogo { get; private set; }

        /// <summary>The most severe message of the last logo choice; empty when it was taken.</summary>
        public string CompanyLogoMessage { get; private set; }

        [IgnoreAutoChangeNotification]
        public ICommand BrowseCompanyLogoCommand => new RelayCommand(BrowseCompanyLogo, () => CanBrowseCompanyLogo);

        [IgnoreAutoChangeNotification]
        public ICommand RemoveCompanyLogoCommand => new RelayCommand(RemoveCompanyLogo);

        /// <summary>The first dropped file becomes the logo, if it passes the checks.</summary>
        public async void HandleCompanyLogoDragAndDrop(string[] draggedFilePaths)
        {
            if (draggedFilePaths == null || draggedFilePaths.Length == 0)
            {
                return;
            }

            ShowResponse(await _companyLogoService.ValidateAsync(draggedFilePaths[0]));
        }

        /// <summary>Starts or ends the renaming of the template, if the list holds it.</summary>
        public void StartRenamingProjectTemplate(Guid projectTemplateId, bool isRenaming)
        {
            var template = ProjectTemplates.FirstOrDefault(item => item.ProjectTemplateId == projectTemplateId);
            if (template == null)
            {
                return;
            }

            if (isRenaming)
            {
                template.StartRenaming();
            }
            else
            {
                template.CancelRenaming();
            }
        }

        private async void BrowseCompanyLogo()
        {
            ShowResponse(await _companyLogoService.ValidateAsync());
        }

        private async void RemoveCompanyLogo()
        {
            await _companyLogoService.CommitAsync();
        }

        private void ShowResponse(ValidatedResponse response)
        {
            CompanyLogoMessage = response.ValidationResult.MostSevere()?.DisplayMessage ?? string.Empty;
        }
    }
}
