/*
 * Holds one member's settings: a name, an owner name, an AccessPermission and locked, visible,
 * editable and recursive flags. It does no validation, and each value starts at its field default.
 */
using System;

using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// Because the class is [Serializable], runtime serialization stores its private fields. Renaming
/// or retyping a field changes the serialized form.
/// </summary>
[Serializable]
internal sealed class MemberRecord
{
    private string memberName;
    private string ownerName;
    private bool locked;
    private AccessPermission permission;
    private bool visible;
    private bool editable;
    private bool recursive;

    /// <summary>
    /// Only the name is a property; every other value is read and written through a Get and Set
    /// method pair.
    /// </summary>
    public string MemberName
    {
        get => memberName;
        set => memberName = value;
    }

    public string GetOwnerName()
    {
        return ownerName;
    }

    public void SetOwnerName(string ownerName)
    {
        this.ownerName = ownerName;
    }

    public bool GetLocked()
    {
        return locked;
    }

    public void SetLocked(bool locked)
    {
        this.locked = locked;
    }

    public AccessPermission GetPermission()
    {
        return permission;
    }

    public void SetPermission(AccessPermission permission)
    {
        this.permission = permission;
    }

    public bool GetVisible()
    {
        return visible;
    }

    public void SetVisible(bool visible)
    {
        this.visible = visible;
    }

    public bool GetEditable()
    {
        return editable;
    }

    public void SetEditable(bool editable)
    {
        this.editable = editable;
    }

    public bool GetRecursive()
    {
        return recursive;
    }

    public void SetRecursive(bool recursive)
    {
        this.recursive = recursive;
    }
}
