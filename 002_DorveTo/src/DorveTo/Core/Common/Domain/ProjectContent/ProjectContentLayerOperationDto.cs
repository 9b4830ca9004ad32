using System;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    /// <summary>
    /// A change of one layer of the project content.
    /// </summary>
    [Serializable]
    internal abstract class ProjectContentLayerOperationDto : ProjectContentOperationDto
    {
    }
}
