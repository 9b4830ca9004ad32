/*
 * Serializable content operation holding one flag, ShowEmptyLayers, rather than any item or layer
 * reference.
 */
using System;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    [Serializable]
    internal class ProjectContentShowEmptyLayersOperationDto : ProjectContentOperationDto
    {
        public bool ShowEmptyLayers { get; set; }
    }
}
