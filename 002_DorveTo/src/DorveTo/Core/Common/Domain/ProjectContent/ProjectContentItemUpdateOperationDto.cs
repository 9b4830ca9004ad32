/*
 * Serializable item operation carrying a whole ProjectContentItemDto alongside the inherited
 * LayerId.
 */
using System;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    [Serializable]
    internal class ProjectContentItemUpdateOperationDto : ProjectContentItemOperationDto
    {
        public ProjectContentItemDto Item { get; set; }
    }
}
