/*
 * Extension method that maps a project storage type to the Dropbox account kind behind it. The two
 * Dropbox storage types map one to one, while local storage and unknown values throw.
 */
using System;
using DorveTo.Core.Common.Domain.Storage;

namespace DorveTo.Core.Common.Facade
{
    internal static class ProjectStorageTypeConverter
    {
        public static DropboxAccountType ConvertToDropboxAccountType(this ProjectStorageType projectStorageType)
        {
            switch (projectStorageType)
            {
                case ProjectStorageType.Local:
                    // Local projects have no Dropbox account, so callers must check the storage
                    // type before converting.
                    throw new Exception("Project storage type 'local' has no corresponding Dropbox account type.");
                case ProjectStorageType.DropboxTeam:
                    return DropboxAccountType.Team;
                case ProjectStorageType.DropboxPersonal:
                    return DropboxAccountType.Personal;
                default:
                    const string ERROR_MESSAGE = "Unknown project storage type";
                    throw new ArgumentOutOfRangeException(ERROR_MESSAGE, projectStorageType, null);
            }
        }
    }
}
