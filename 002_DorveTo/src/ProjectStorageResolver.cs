/*
 * Classifies a project path as Local or as inside one of two Dropbox roots, builds storage info
 * with the path relative to that root, and validates a save location. ResolveStorageType makes the
 * storage decision for both interface queries; GetStorageInfo then asks the matching connection
 * again for its root to compute the relative path. Validation checks the product keyword suffix
 * first, then write access to the containing directory, and returns the first warning it finds or
 * null.
 */
using System;
using System.IO;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;

internal sealed class ProjectStorageResolver : IProjectStorageQuery
{
    private readonly IDropboxConnectionService _dropboxConnectionService;

    public ProjectStorageResolver(IDropboxConnectionService dropboxConnectionService)
    {
        _dropboxConnectionService = dropboxConnectionService;
    }

    ProjectStorageType IProjectStorageQuery.GetStorageType(string path)
    {
        return ResolveStorageType(path);
    }

    ProjectStorageInfo IProjectStorageQuery.GetStorageInfo(string localPath)
    {
        var storageType = ResolveStorageType(localPath);

        string relativePath;
        // Local projects carry a null relative path; Dropbox types get a path relative to the
        // matching connection's root, the primary for team and the secondary for personal.
        switch (storageType)
        {
            case ProjectStorageType.Local:
                relativePath = null;
                break;
            case ProjectStorageType.DropboxTeam:
                relativePath = DorveTo.Core.Common.Facade.LocalDropboxPathHelper.GetRelativeToRootPathForLocalPath_RAW
                (
                    _dropboxConnectionService.GetPrimaryConnection().DropboxRootDirectoryFullName,
                    localPath
                );
                break;
            case ProjectStorageType.DropboxPersonal:
                relativePath = DorveTo.Core.Common.Facade.LocalDropboxPathHelper.GetRelativeToRootPathForLocalPath_RAW
                (
                    _dropboxConnectionService.GetSecondaryConnection().DropboxRootDirectoryFullName,
                    localPath
                );
                break;
            default:
                // ResolveStorageType yields only the three handled values, so this branch is not
                // reached through it.
                throw new ArgumentOutOfRangeException();
        }

        return new ProjectStorageInfo(localPath, relativePath, storageType);
    }

    ValidationMessage IProjectStorageQuery.ValidateStorage(string localPath)
    {
        var requiredExt = ProductSettings.ProductKeyword();
        // The product name ends the path, as opening checks it; the comparison ignores case.
        if (localPath.EndsWith(requiredExt, StringComparison.OrdinalIgnoreCase) == false)
        {
            var message = string.Format(GeneralProjectFunctionsResources.ProjectNotSavedInvalidProjectFileExtension, Environment.NewLine, requiredExt);
            // The warning's key is the SaveError name, so callers can tell the two failure kinds
            // apart.
            var valMessage = ValidationMessage.CreateWarningMessage(SaveError.NoProjectExtension.ToString(), message, GeneralProjectFunctionsResources.ProjectNotSavedCaption);
            return valMessage;
        }

        var directory = Path.GetDirectoryName(localPath);
        // Write access is checked on the parent directory, not on the file itself, so a file that
        // does not exist yet can pass.
        var writeAccess = PathHelper.IsAccessGranted(directory);

        if (writeAccess == false)
        {
            var displayPath = Path.GetDirectoryName(localPath);
            var message = string.Format(GeneralProjectFunctionsResources.ProjectNotSavedNoWriteAccess, localPath, displayPath, Environment.NewLine);
            var valMessage = ValidationMessage.CreateWarningMessage(SaveError.NoWriteAccess.ToString(), message, GeneralProjectFunctionsResources.ProjectNotSavedCaption);
            return valMessage;
        }

        // Null means the location passed both checks.
        return null;
    }

    public ProjectStorageType ResolveStorageType(string path)
    {
        // The primary connection is tried first, so a path under both roots counts as DropboxTeam;
        // a connection that is missing or reports an Error is skipped.
        if (_dropboxConnectionService.GetPrimaryConnection() != null)
        {
            if (!_dropboxConnectionService.GetPrimaryConnection().Error.HasValue)
            {
                if (DorveTo.Core.Common.Facade.LocalDropboxPathHelper.PathIsInRootDirectory
                    (_dropboxConnectionService.GetPrimaryConnection().DropboxRootDirectoryFullName, path))
                    return ProjectStorageType.DropboxTeam;
            }
        }

        if (_dropboxConnectionService.GetSecondaryConnection() != null)
        {
            if (!_dropboxConnectionService.GetSecondaryConnection().Error.HasValue)
            {
                if (DorveTo.Core.Common.Facade.LocalDropboxPathHelper.PathIsInRootDirectory
                    (_dropboxConnectionService.GetSecondaryConnection().DropboxRootDirectoryFullName, path))
                    return ProjectStorageType.DropboxPersonal;
            }
        }

        // Fallback when no connection is usable or the path lies outside both roots.
        return ProjectStorageType.Local;
    }
}
