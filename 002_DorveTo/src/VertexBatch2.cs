using System.Collections.Generic;

/// <summary>
/// Plain stand-in for the renderer's marker batch (the OpenGL vertex and index buffers of the 3D
/// view are a renderer this build doesn't have). It holds its markers, so that batches fill and
/// are looked up as SensorViewModel expects; it uploads nothing, so it has no buffers and no
/// indices, and SensorViewModel issues no draw call for it.
/// </summary>
internal sealed class VertexBatch2 : IVertexBatch
{
    private readonly HashSet<MarkerStyle> markers = new HashSet<MarkerStyle>();

    public int GetItemCount() => markers.Count;

    public void ApplyResult(MarkerStyle marker) => markers.Add(marker);

    public void RemoveResult(MarkerStyle marker) => markers.Remove(marker);

    public int GetIndexCount() => 0;

    public int GetPositionBuffer() => 0;

    public int GetColorBuffer() => 0;

    public int GetSizeBuffer() => 0;

    public int GetIndexBuffer() => 0;

    public void Dispose() => markers.Clear();
}
