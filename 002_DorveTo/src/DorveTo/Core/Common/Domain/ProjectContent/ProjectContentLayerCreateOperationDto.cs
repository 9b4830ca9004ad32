/*
 * Serializable layer operation carrying a whole ProjectContentLayerDto in its Layer property.
 */
using System;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    [Serializable]
    internal class ProjectContentLayerCreateOperationDto : ProjectContentLayerOperationDto
    {
        public ProjectContentLayerDto Layer { get; set; }
    }
}
