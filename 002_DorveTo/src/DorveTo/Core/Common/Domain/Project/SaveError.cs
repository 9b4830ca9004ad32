namespace DorveTo.Core.Common.Domain.Project
{
    /// <summary>
    /// Why saving a project stopped; its name is the key of the validation message.
    /// </summary>
    internal enum SaveError
    {
        NoProjectExtension,
        NoWriteAccess,
        UnauthorizedAccess,
        ProjectNotSavedAsProjectFile
    }
}
