/// <summary>
/// One GPU batch of point markers: the markers it holds and the buffers (positions, colours,
/// sizes, triangle indices) that SensorViewModel binds to draw them.
/// </summary>
internal interface IVertexBatch : System.IDisposable
{
    int GetItemCount();

    void ApplyResult(MarkerStyle marker);

    void RemoveResult(MarkerStyle marker);

    int GetIndexCount();

    int GetPositionBuffer();

    int GetColorBuffer();

    int GetSizeBuffer();

    int GetIndexBuffer();
}
