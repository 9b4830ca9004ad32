using System;

namespace DorveTo.Core.Common.Domain.ProjectContent
{
    /// <summary>
    /// One change of the project content (a layer or item created, updated or removed, or the
    /// empty-layers setting), as told to the project content view.
    /// </summary>
    [Serializable]
    internal abstract class ProjectContentOperationDto
    {
    }
}
