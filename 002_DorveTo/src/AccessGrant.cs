/*
 * Holds one user's name, email and access permission, plus a sequence of descriptions of the
 * permission's enum values, behind get/set pairs that apply no validation. The class is marked
 * serializable.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Enum;

[Serializable]
internal sealed class AccessGrant
{
    private string _userName;

    private AccessPermission _accessPermission;

    /// <summary>
    /// The setter stores whatever sequence reference it is given; nothing here enumerates, copies
    /// or checks it.
    /// </summary>
    private IEnumerable<EnumValueDescription<AccessPermission>> _accessPermissions;

    public string GetUserName()
    {
        return _userName;
    }

    public void SetUserName(string value)
    {
        _userName = value;
    }

    public string Email { get; set; }

    public AccessPermission GetPermission()
    {
        return _accessPermission;
    }

    public void SetPermission(AccessPermission value)
    {
        _accessPermission = value;
    }

    public IEnumerable<EnumValueDescription<AccessPermission>> GetPermissionDescriptions()
    {
        return _accessPermissions;
    }

    public void SetPermissionDescriptions(IEnumerable<EnumValueDescription<AccessPermission>> value)
    {
        _accessPermissions = value;
    }
}
