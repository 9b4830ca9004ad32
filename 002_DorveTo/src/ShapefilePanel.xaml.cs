/// <summary>
/// Add and Remove change the geometry that is snapped to; Refresh recomputes the selection and snap
/// results, BroadcastChanges publishes them, and Reset empties it all.
/// </summary>
internal interface IGeometryEditor {
    void Refresh();
    void BroadcastChanges();
    void Remove(SourceWrapper source);
    void Remove(BoundaryData boundary);
    void Remove(AreaDrawable area);
    void Add(SourceWrapper source);
    void Add(BoundaryData boundary);
    void Add(AreaDrawable area);
    void Reset();
}
