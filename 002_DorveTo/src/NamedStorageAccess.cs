/*
 * Extends AccessRule with a local relative path kept from construction. The permission and the
 * three flags go unchanged to the base constructor, and GetStorageName returns the path exactly as
 * given.
 */
#pragma warning disable
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

internal sealed class NamedStorageAccess : AccessRule
{
    private readonly string localRelativePath;

    public NamedStorageAccess(string localRelativePath, DorveTo.Core.Common.Domain.Storage.AccessPermission permission, bool isModified, bool found, bool shouldReload) : base(permission, isModified, found, shouldReload)
    {
        this.localRelativePath = localRelativePath;
    }

    public string GetStorageName()
    {
        return this.localRelativePath;
    }
}
#pragma warning restore
