using System;
using DorveTo.Core.Common.Domain.Graphics;

/// <summary>
/// The terrain layer of the 3D view. Drawing is the renderer's part, which does not run here: as a
/// graphics controller this is a plain stand-in whose calls do nothing. Picking is
/// done for real on the terrain heights: a screen ray is walked down through the terrain's height
/// band until it passes below the ground, and a map point is lifted onto the ground.
/// </summary>
internal sealed class TerrainTileLayer : IGraphicsController, IConverterResolver
{
    private const int Steps = 256;
    private const int Halvings = 24;

    private readonly IPagedSource pagedSource;
    private readonly IDocumentModel documentModel;

    public TerrainTileLayer(IPagedSource pagedSource, IDocumentModel documentModel)
    {
        this.pagedSource = pagedSource;
        this.documentModel = documentModel;
    }

    void IGraphicsController.Initialize()
    {
    }

    void IGraphicsController.Shutdown()
    {
    }

    void IGraphicsController.Resume()
    {
    }

    void IGraphicsController.Suspend()
    {
    }

    void IGraphicsController.Refresh()
    {
    }

    void IGraphicsController.ApplyGraphicsSetting(GraphicsSetting graphicsSetting)
    {
    }

    /// <summary>
    /// Null when the ray does not run down to the floor of the terrain's height band ahead of its
    /// origin, or passes below no ground on the way.
    /// </summary>
    Vector32? IConverterResolver.Resolve(Measurement2 ray)
    {
        double down = ray.Bounds.Z;
        if (down >= 0d)
        {
            return null;
        }

        // The stretch of the ray inside the band, from the ceiling (or the origin, when it starts
        // inside) to the floor.
        double start = Math.Max(0d, (documentModel.ElevationCeiling() - ray.Origin.Z) / down);
        double end = (documentModel.ElevationFloor() - ray.Origin.Z) / down;
        if (end <= start)
        {
            return null;
        }

        double above = start;
        for (int step = 1; step <= Steps; step++)
        {
            double below = start + (end - start) * step / Steps;
            if (IsBelowGround(At(ray, below)))
            {
                for (int halving = 0; halving < Halvings; halving++)
                {
                    double middle = (above + below) / 2d;
                    if (IsBelowGround(At(ray, middle)))
                    {
                        below = middle;
                    }
                    else
                    {
                        above = middle;
                    }
                }

                Vector32 hit = At(ray, below);
                return Ground(new Point2D(hit.X, hit.Y));
            }

            above = below;
        }

        return null;
    }

    Vector32 IConverterResolver.Resolve(Point2D point)
    {
        return Ground(point);
    }

    private Vector32 Ground(Point2D point)
    {
        return pagedSource.GetPage(point, null);
    }

    /// <summary>
    /// Where the terrain has no height the point counts as above it.
    /// </summary>
    private bool IsBelowGround(Vector32 point)
    {
        double ground = Ground(new Point2D(point.X, point.Y)).Z;
        return !double.IsNaN(ground) && point.Z <= ground;
    }

    private static Vector32 At(Measurement2 ray, double distance)
    {
        return new Vector32(ray.Origin.X + ray.Bounds.X * distance, ray.Origin.Y + ray.Bounds.Y * distance, ray.Origin.Z + ray.Bounds.Z * distance);
    }
}
