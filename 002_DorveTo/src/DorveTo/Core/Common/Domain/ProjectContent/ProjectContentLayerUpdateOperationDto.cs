/*
 * Serializable layer operation with a Layer payload; its own members match the create operation,
 * so the concrete type is what distinguishes them.
 */
using System;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    [Serializable]
    internal class ProjectContentLayerUpdateOperationDto : ProjectContentLayerOperationDto
    {
        public ProjectContentLayerDto Layer { get; set; }
    }
}
