/*
 * Applies a surface's triangles to the samples of a projection grid. The constructor indexes the
 * surface's lines and takes its bounds once. Accept gathers lines from index cells that overlap
 * the grid, walks the rows and columns each line covers, and interpolates a height at each grid
 * point. Clip writes heights at once, while the crop types store per-cell functions, composed with
 * earlier ones, for later use.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Surface;

internal sealed class Point2D3 : IEventSubscriber, IDisposable
{
    private readonly TinTerrainModifierType modifierType;
    private readonly NodeIndex<List<Projection>> lineIndex;
    private readonly Rectangle2 terrainBounds;

    public Point2D3(Surface2 tinTerrain, TinTerrainModifierType type)
    {
        modifierType = type;
        lineIndex = IndexFactory.Create(tinTerrain);
        terrainBounds = MeshExtensions.GetBoundingBox(tinTerrain);
    }

    void IEventSubscriber.Accept(ProjectionGrid tin)
    {
        Rectangle2 mBR = GeometryExtensions.Intersection(tin.Bounds(), terrainBounds);
        if (mBR == null)
            return;

        float[,] grid = tin.Samples();
        int rows = grid.GetLength(0);
        int columns = grid.GetLength(1);
        // Step between neighbouring samples: a width of 100 over 11 columns gives 10.
        double resolutionX = tin.Bounds().GetWidth() / (columns - 1);
        double resolutionY = tin.Bounds().GetHeight() / (rows - 1);

        // get uniques lines as no need to evaluate shared triangles
        var uniqueLines = new HashSet<Projection>();
        foreach (VersionTriple curr in TileGrid.ToQuadCells(mBR, lineIndex.GetThreshold()))
        {
            if (!lineIndex.IsRegistered(curr))
                continue;

            foreach (var line in lineIndex.GetInstance(curr))
            {
                uniqueLines.Add(line);
            }
        }

        var indexToX = FunctionFactory.MakeDistanceLinearFunction(tin.Bounds(), resolutionX);
        var indexToY = FunctionFactory.MakeHeightLinearFunction(tin.Bounds(), resolutionY);
        var startX = FunctionFactory.MakeArgumentBin(tin.Bounds(), columns);
        var finishX = FunctionFactory.MakeTimeBinIndex(tin.Bounds(), columns);
        var startY = FunctionFactory.MakeHeightBin(tin.Bounds(), rows);
        var finishY = FunctionFactory.MakeTimeBinClamp(tin.Bounds(), rows);
        foreach (var line in uniqueLines)
        {
            var box = GeometryExtensions.Intersection(line.GetBounds(), tin.Bounds());
            if (box == null || box.GetWidth() == 0 || box.GetHeight() == 0)
                continue;

            // Inclusive index ranges of the rows and columns under the line's box, matching the <=
            // loops below.
            int startj = startX(box);
            int finishj = finishX(box);
            int starti = startY(box);
            int finishi = finishY(box);

            for (int i = starti; i <= finishi; i++)
            {
                bool passOutLine = false;
                double y = indexToY(i);

                for (int j = startj; j <= finishj; j++)
                {
                    double x = indexToX(j);

                    // Only samples equal to tin.OriginX() are processed; other cells are left as
                    // they are.
                    if (grid[i, j] != tin.OriginX())
                        continue;

                    Point2D point = new Point2D(x, y);
                    double? start = TriangleGeometry.InterpolateZInclusive(line, point);
                    // No height means the point lies outside the line; after a hit in this row,
                    // the first miss ends the row.
                    if (!start.HasValue)
                    {
                        if (passOutLine)
                        {
                            break;
                        }
                        continue;
                    }

                    // z is declared inside the loop, so each local function below captures this
                    // cell's height.
                    float z = (float)start;
                    var modder = tin.Functions()[i, j];
                    passOutLine = true;

                    if (modifierType == TinTerrainModifierType.Clip)
                    {
                        // Clip lowers Count and writes the height now; any pending function is
                        // applied to z and then cleared, and Index drops by one.
                        tin.SetCount(tin.Count() - 1);

                        if (modder == null)
                        {
                            tin.Samples()[i, j] = z;
                        }
                        else
                        {
                            tin.Samples()[i, j] = modder(z);
                            tin.Functions()[i, j] = null;
                            tin.SetIndex(tin.Index() - 1);
                        }
                        
                        // When the grid reports empty, the remaining cells and lines are skipped.
                        if (tin.IsEmpty())
                            return;

                        continue;
                    }

                    Func<float, float> modifier;
                    if (modifierType == TinTerrainModifierType.CropAbove)
                    {
                        modifier = mod;

                        // CropAbove keeps the lower value: with z 5, 8 becomes 5 and 3 stays 3.
                        float mod(float existing) => existing > z ? z : existing;
                    }
                    else
                    {
                        modifier = mod;

                        // Any other type keeps the higher value: with z 5, 3 becomes 5.
                        float mod(float existing) => existing < z ? z : existing;
                    }

                    if (modder == null)
                    {
                        tin.Functions()[i, j] = modifier;
                        // Index counts cells with a pending function, so it rises only when a cell
                        // gets its first one.
                        tin.SetIndex(tin.Index() + 1);
                    }
                    else
                    {
                        tin.Functions()[i, j] = new_modifier;

                        // The new function runs first, then the earlier one: a new cap of 5 over
                        // an earlier floor of 7 turns 3 into 3, then 7.
                        float new_modifier(float existing) => modder(modifier(existing));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    void IDisposable.Dispose()
    {
    }
}
