/*
 * Couples a StorageUser with the permission and read, write and delete flags passed to the
 * AccessRule base class.
 */
using DorveTo.Core.Common.Domain.Storage;

internal sealed class IUserAccount : AccessRule
{
    private readonly StorageUser _user;

    public IUserAccount(StorageUser user, AccessPermission permission, bool allowRead, bool allowWrite, bool allowDelete)
        : base(permission, allowRead, allowWrite, allowDelete)
    {
        _user = user;
    }

    public StorageUser GetStorageUser()
    {
        return _user;
    }
}
