using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Builds the cell index of a triangulated surface's triangles that Point2D3 looks lines up in:
/// each triangle is listed in every square cell its plan bounds reach.
/// </summary>
internal static class IndexFactory
{
    public static NodeIndex<List<Projection>> Create(Surface2 surface)
    {
        IList<Projection> triangles = MeshExtensions.GetTriangleProjections(surface);

        // Cells as wide as the triangles' mean plan extent hold a few triangles each.
        double cellSize = triangles.Count == 0
            ? 1d
            : triangles.Average(triangle => Math.Max(triangle.GetBounds().GetWidth(), triangle.GetBounds().GetHeight()));
        if (!(cellSize > 0d))
        {
            cellSize = 1d;
        }

        var index = new NodeIndex<List<Projection>>(cellSize);
        foreach (Projection triangle in triangles)
        {
            foreach (VersionTriple cell in TileGrid.ToQuadCells(triangle.GetBounds(), cellSize))
            {
                if (!index.IsRegistered(cell))
                {
                    index.Register(cell);
                }
                index.GetInstance(cell).Add(triangle);
            }
        }
        return index;
    }
}
