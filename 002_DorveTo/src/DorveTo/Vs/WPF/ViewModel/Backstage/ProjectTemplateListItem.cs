using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using System;
using DorveTo.Core.Resources;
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
            : base(Images.TeamworkCloud16, projectTemplateId, suggestedProjectTemplateName)
        {
            // The id and the suggested name go only to the base class, so the template name stays
            // unset until it is assigned later. The service is the one value this part keeps, and
            // both remove and rename depend on it.
            _projectTemplateFeatureService = projectTemplateFeatureService;
        }

        #endregion
    }
}
