internal interface IDirtyState
{
    /// <summary>
    /// The geometry-snapping switch; SetSnappingEnabled(false) turns snapping off.
    /// </summary>
    bool IsSnappingEnabled();
    void SetSnappingEnabled(bool enabled);
}
