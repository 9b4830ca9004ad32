/// <summary>
/// Holds one selected open project, which can be set, read or cleared.
/// </summary>
internal interface IEditableSlot
{
    bool HasPending();
    IOpenProject GetSelection();
    void SetSelection(IOpenProject project);
    void ClearSelection();
    /// <summary>
    /// Tells the observers of the open project that it, or its storage, changed.
    /// </summary>
    void NotifyChanged();
}
