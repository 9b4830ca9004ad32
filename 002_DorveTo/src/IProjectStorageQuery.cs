/*
 * Inspects a storage path for its ProjectStorageType and ProjectStorageInfo, and validates it into
 * a ValidationMessage.
 */
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Validation;

internal interface IProjectStorageQuery
{
    ProjectStorageType GetStorageType(string path);
    ProjectStorageInfo GetStorageInfo(string path);
    ValidationMessage ValidateStorage(string path);
}
