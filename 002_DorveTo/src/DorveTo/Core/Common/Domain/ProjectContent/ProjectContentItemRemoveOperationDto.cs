/*
 * Serializable item operation whose own data is one ItemId, alongside the inherited LayerId.
 */
using System;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    [Serializable]
    internal class ProjectContentItemRemoveOperationDto : ProjectContentItemOperationDto
    {
        public int ItemId { get; set; }
    }
}
