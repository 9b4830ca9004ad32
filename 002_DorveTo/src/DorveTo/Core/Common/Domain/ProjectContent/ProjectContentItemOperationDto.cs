/*
 * Serializable base for item operations, carrying the layer they target.
 */
using System;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    [Serializable]
    internal abstract class ProjectContentItemOperationDto : ProjectContentOperationDto
    {
        public int LayerId { get; set; }
    }
}
