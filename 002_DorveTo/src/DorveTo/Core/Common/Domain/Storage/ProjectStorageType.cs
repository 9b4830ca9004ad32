namespace DorveTo.Core.Common.Domain.Storage
{
    /// <summary>
    /// Where a project file is kept: on this machine or in a personal or team Dropbox.
    /// </summary>
    public enum ProjectStorageType
    {
        Local,
        DropboxPersonal,
        DropboxTeam
    }
}
