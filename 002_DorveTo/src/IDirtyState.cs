internal interface IDirtyState
{
    /// <summary>
    /// Tracks unsaved changes; SetDirty(false) marks them as saved.
    /// </summary>
    bool IsDirty();
    void SetDirty(bool dirty);
}
