namespace DorveTo.Core.Common.Domain.Project
{
    /// <summary>
    /// Why creating a project stopped; its name is the key of the validation message.
    /// </summary>
    internal enum CreateError
    {
        ProjectNotClosed,
        ProjectExistsNoOverwrite,
        ProjectLocationNotValid,
        DirectoryNotCreated
    }
}
