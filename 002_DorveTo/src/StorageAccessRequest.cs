/*
 * Holds a fixed request made of a list of AccessRule entries, one AccessPermission and read, write
 * and delete flags. All of these are set at construction and only read afterwards.
 */
#pragma warning disable
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

internal sealed class StorageAccessRequest
{
    private readonly System.Collections.Generic.IReadOnlyList<AccessRule> entries;

    private readonly DorveTo.Core.Common.Domain.Storage.AccessPermission permission;

    private readonly bool canRead;

    private readonly bool canWrite;

    private readonly bool canDelete;

    public StorageAccessRequest(System.Collections.Generic.IEnumerable<AccessRule> entries, DorveTo.Core.Common.Domain.Storage.AccessPermission permission, bool canRead, bool canWrite, bool canDelete)
    {
        this.permission = permission;
        this.canRead = canRead;
        this.canWrite = canWrite;
        this.canDelete = canDelete;
        // ToList copies the source once, so later changes to the source sequence do not reach this
        // request. A null source throws ArgumentNullException.
        this.entries = global::System.Linq.Enumerable.ToList<AccessRule>(entries);
    }

    public System.Collections.Generic.IReadOnlyList<AccessRule> GetEntries()
    {
        // The stored list is handed out typed as read-only, so callers of this interface cannot
        // add or remove entries through it.
        return this.entries;
    }

    public DorveTo.Core.Common.Domain.Storage.AccessPermission GetPermission()
    {
        return this.permission;
    }

    public bool CanRead()
    {
        return this.canRead;
    }

    public bool CanWrite()
    {
        return this.canWrite;
    }

    public bool CanDelete()
    {
        return this.canDelete;
    }
}
#pragma warning restore
