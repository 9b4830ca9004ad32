namespace DorveTo.Core.Common.Domain.Storage
{
    /// <summary>
    /// What a member may do with a shared project, from none to owner.
    /// </summary>
    public enum AccessPermission
    {
        None,
        View,
        Edit,
        Owner
    }
}
