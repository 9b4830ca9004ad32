namespace DorveTo.Core.Common.Domain.ProjectContent
{
    /// <summary>
    /// What an operation did to a project item.
    /// </summary>
    internal enum ProjectItemOperationType
    {
        Create,
        Remove,
        Load,
        Unload,
        Edit
    }
}
