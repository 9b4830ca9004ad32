using PostSharp.Patterns.Model;
using System;
using System.Threading.Tasks;
using DorveTo.Core.WPF.ViewModel.ListItem;

namespace DorveTo.Vs.WPF.ViewModel.Backstage
{
    /// <summary>
    /// Project Template list item model to encapsulate testable business logic.
    /// </summary>
    [NotifyPropertyChanged]
    public partial class ProjectTemplateListItem : EditableListItemViewModel
    {
        #region Constants and Fields

        private readonly IProjectService _projectTemplateFeatureService;
        private readonly Action<Guid, bool> _notifyBusyRenamingAction;
        private string _projectTemplateName;
        private Guid _projectTemplateId;
        private string _suggestedProjectTemplateName;

        #endregion

        #region Computed Properties

        /// <summary>
        /// The display name for the list item.
        /// </summary>
        public string ProjectTemplateName
        {
            get => _projectTemplateName;

            // The NotifyPropertyChanged aspect on the class raises the change notification for
            // this property, so a plain assignment is enough to update the screen.
            set => _projectTemplateName = value;
        }

        /// <summary>
        /// The name suggested for the list item while it is renamed.
        /// </summary>
        public Guid ProjectTemplateId => _projectTemplateId;

        public string SuggestedProjectTemplateName
        {
            get => _suggestedProjectTemplateName;

            set => _suggestedProjectTemplateName = value;
        }

        #endregion
        #region Commands and Events

        #region Commands

        /// <summary>
        /// Removes a list item in the backing store.
        /// </summary>
        protected override async Task RemoveItem(bool deletedOnCancel)
        {
            // The flag is passed as the inverse of deletedOnCancel, so a removal caused by
            // cancelling sends false and any other removal sends true.
            await _projectTemplateFeatureService.SetProjectFlag(ProjectTemplateId, !deletedOnCancel);
        }

        /// <summary>
        /// Saves a renamed list item in the backing store.
        /// </summary>
        /// <summary>A cancelled rename starts again from the template's name.</summary>
        protected override void ResetEditFields()
        {
            SuggestedProjectTemplateName = ProjectTemplateName;
        }

        protected override void NotifyBusyRenaming(bool isBusyRenaming)
        {
            _notifyBusyRenamingAction?.Invoke(ProjectTemplateId, isBusyRenaming);
        }

        protected override async Task EditItem()
        {
            // The suggested name is saved, not ProjectTemplateName, because the suggested name
            // holds the value edited during the rename.
            await _projectTemplateFeatureService.RenameProject(ProjectTemplateId, SuggestedProjectTemplateName);
        }

        #endregion

        #endregion

    }
}
