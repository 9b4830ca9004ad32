using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using System;
using DorveTo.Core.WPF.ViewModel.ListItem;

namespace DorveTo.Vs.WPF.ViewModel.Backstage
{
    /// <summary>
    /// Project Template list item with value semantics for use in a UI.
    /// </summary>
    public partial class ProjectTemplateListItem
    {
        #region Constructors and Destructors

        /// <summary>
        /// Creates a project template list item view model.
        /// </summary>
        public ProjectTemplateListItem(
            IProjectService projectTemplateFeatureService,
            Guid projectTemplateId,
            string suggestedProjectTemplateName)
        {
            // The template name stays unset until it is assigned later. Remove and rename depend on
            // the service.
            _projectTemplateFeatureService = projectTemplateFeatureService;
            _projectTemplateId = projectTemplateId;
            _suggestedProjectTemplateName = suggestedProjectTemplateName;
        }

        #endregion
    }
}
