using System.Collections.Generic;
using System.Linq;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// The markers drawn with one mesh (an OBJ model loaded as MeshDataBase: one index per vertex,
/// and per vertex the number of its material, -1 for none).
/// </summary>
internal sealed class RenderDataSource : IRenderBatch
{
    private readonly MeshDataBase mesh;
    private readonly List<ShapeRenderer> renderers = new List<ShapeRenderer>();

    public RenderDataSource(MeshDataBase mesh)
    {
        this.mesh = mesh;
    }

    public void AddDragListener(ShapeRenderer renderer) => renderers.Add(renderer);

    public void RemoveDragListener(ShapeRenderer renderer) => renderers.Remove(renderer);

    public int GetCount() => renderers.Count;

    public uint[] GetIndices() => mesh.GetPointIndices().Select(i => (uint)i).ToArray();

    public float[] GetPositions() => mesh.GetPoints().SelectMany(p => new[] { p.X, p.Y, p.Z }).ToArray();

    /// <summary>
    /// Each vertex in its material's colour; a vertex without a material is white.
    /// </summary>
    public float[] GetColors()
    {
        return mesh.GetFaceIndices().SelectMany(m =>
        {
            if (m < 0 || m >= mesh.Materials.Count)
            {
                return new[] { 1f, 1f, 1f };
            }

            Color color = mesh.Materials[m].GetColor();
            return new[] { color.Red / 255f, color.Green / 255f, color.Blue / 255f };
        }).ToArray();
    }

    /// <summary>
    /// One RGBA entry per material, in the order of the materials' numbers.
    /// </summary>
    public float[] GetColorMap()
    {
        return mesh.Materials.Select(m => m.GetColor())
            .SelectMany(c => new[] { c.Red / 255f, c.Green / 255f, c.Blue / 255f, c.Alpha / 255f }).ToArray();
    }

    /// <summary>
    /// Each vertex's material number, the entry of the colour map it takes.
    /// </summary>
    public float[] GetMarkerData() => mesh.GetFaceIndices().Select(m => (float)m).ToArray();

    public int GetMarkerCount(MarkerKind kind) => Visible(kind).Count();

    public float[] GetMarkerTransforms(MarkerKind kind) => Visible(kind).SelectMany(r => r.GetMatrixValues()).ToArray();

    /// <summary>
    /// The RGBA colour of each visible coloured marker, in the order of their transforms.
    /// </summary>
    public byte[] GetMarkerColors()
    {
        return Visible(MarkerKind.Colored).Select(r => r.Color.GetValueOrDefault())
            .SelectMany(c => new[] { c.Red, c.Green, c.Blue, c.Alpha }).ToArray();
    }

    private IEnumerable<ShapeRenderer> Visible(MarkerKind kind) => renderers.Where(r => r.IsVisible && r.GetStyle() == kind);
}
