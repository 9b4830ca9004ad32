/*
 * Pairs a StorageTarget with an optional LeaseError value stored as selectedId. Both are plain get
 * and set pairs with no checks, and each starts at its default.
 */
using System;

#pragma warning disable 1591

internal sealed class LayerBinding
{
    private StorageTarget target;
    private System.Nullable<LeaseError> selectedId;
    public StorageTarget GetTarget()
    {
        return target;
    }
    public void SetTarget(StorageTarget value)
    {
        target = value;
    }
    public System.Nullable<LeaseError> GetSelectedId()
    {
        return selectedId;
    }
    public void SetSelectedId(System.Nullable<LeaseError> value)
    {
        selectedId = value;
    }
}
