/// <summary>
/// The markers that share one mesh, as the instanced marker drawer uploads them: the mesh's
/// indices, positions, vertex colours, colour map and material per vertex, and per marker kind
/// the visible markers' transforms and colours.
/// </summary>
internal interface IRenderBatch
{
    void AddDragListener(ShapeRenderer renderer);

    void RemoveDragListener(ShapeRenderer renderer);

    int GetCount();

    uint[] GetIndices();

    float[] GetPositions();

    float[] GetColors();

    float[] GetColorMap();

    float[] GetMarkerData();

    int GetMarkerCount(MarkerKind kind);

    float[] GetMarkerTransforms(MarkerKind kind);

    byte[] GetMarkerColors();
}
