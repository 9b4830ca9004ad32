/*
 * Serializable layer operation whose only own data is the integer LayerId of one layer.
 */
using System;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    [Serializable]
    internal class ProjectContentLayerRemoveOperationDto : ProjectContentLayerOperationDto
    {
        public int LayerId { get; set; }
    }
}
