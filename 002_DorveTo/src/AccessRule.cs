using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// One member's access to a shared project folder: the permission, and whether the member's access
/// can be revoked, the shared access revoked, and modifying allowed.
/// </summary>
internal abstract class AccessRule
{
    private readonly AccessPermission _permission;

    private readonly bool _canRevokeAccess;

    private readonly bool _canRevokeSharedAccess;

    private readonly bool _canAllowModify;

    protected AccessRule(AccessPermission permission, bool canRevokeAccess, bool canRevokeSharedAccess, bool canAllowModify)
    {
        _permission = permission;
        _canRevokeAccess = canRevokeAccess;
        _canRevokeSharedAccess = canRevokeSharedAccess;
        _canAllowModify = canAllowModify;
    }

    public AccessPermission GetAccessPermission() => _permission;

    public bool CanRevokeAccess() => _canRevokeAccess;

    public bool CanRevokeSharedAccess() => _canRevokeSharedAccess;

    public bool CanAllowModify() => _canAllowModify;
}
