/// <summary>
/// Begin and Commit bracket a batch of edits, so Add, Remove and Clear calls belong between them.
/// </summary>
internal interface IGeometryEditor {
    void Begin();
    void Commit();
    void Remove(SourceWrapper source);
    void Remove(BoundaryData boundary);
    void Remove(AreaDrawable area);
    void Add(SourceWrapper source);
    void Add(BoundaryData boundary);
    void Add(AreaDrawable area);
    void Clear();
}
