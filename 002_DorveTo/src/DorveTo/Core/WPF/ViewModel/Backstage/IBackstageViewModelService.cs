using System;

namespace DorveTo.Core.WPF.ViewModel.Backstage
{
    /// <summary>
    /// The backstage as its pages and the services see it: it opens on a page, and the settings page
    /// can start renaming a project template.
    /// </summary>
    internal interface IBackstageViewModelService
    {
        /// <summary>Opens the settings page on the template, renaming it or not.</summary>
        void StartRenamingProjectTemplateInSettings(Guid projectTemplateId, bool isRenaming);

        void OpenProxySettings();

        /// <summary>True opens the backstage on the New page; false closes it.</summary>
        void SelectionChanged(bool showNewTab);

        /// <summary>True opens the backstage on the Open page; false closes it.</summary>
        void ShowOpenTab(bool showOpenTab);
    }
}
