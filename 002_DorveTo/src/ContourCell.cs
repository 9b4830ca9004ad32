/*
 * Traces one level curve through a height grid one cell at a time, in marching-squares style. Each
 * ContourCell holds the four corner heights of one square and the edge the curve came in through.
 * TraceNext finds the edge where the curve leaves, interpolates the crossing point on it and
 * builds the neighbouring cell, which then carries the curve on. Neighbour reuses the two corners
 * shared with the current cell and samples only the two new ones. When the step leaves the current
 * grid, it asks IMeasurementSource for the adjacent grid. A cell that touches the grid's no-data
 * value ends the trace with null.
 */
using System;
using System.Linq;

internal sealed class ContourCell
{
    private readonly ElevationGrid grid;
    private readonly double level;
    private readonly int column;
    private readonly int row;
    /// <summary>
    /// Edge the curve entered through, or null for the first cell of a trace. TraceNext never picks
    /// this edge as the exit.
    /// </summary>
    private readonly int? edge;
    /// <summary>
    /// Corner heights in the order (row, column), (row + 1, column), (row + 1, column + 1), (row,
    /// column + 1). Edge i runs from corner i - 1 (corner 3 for edge 0) to corner i, and EdgeValues
    /// and InterpolateEdge both use that numbering.
    /// </summary>
    private readonly double[] corners;
    /// <summary>
    /// True when any corner equals grid.GetNoDataValue(). TraceNext and Advance then return null,
    /// which stops the trace.
    /// </summary>
    private readonly bool hasCrossing;

    public ContourCell(ElevationGrid grid, int column, int row, int? edge, double level)
    {
        this.column = column;
        this.row = row;
        this.edge = edge;
        this.grid = grid;
        this.level = level;
        // All four corners go through SampleCorner, so none of them equals level exactly.
        corners = new double[]
        {
            SampleCorner(grid, row, column, level),
            SampleCorner(grid, row + 1, column, level),
            SampleCorner(grid, row + 1, column + 1, level),
            SampleCorner(grid, row, column + 1, level)
        };
        hasCrossing = Corners().Any(value => value == grid.GetNoDataValue());
    }

    /// <summary>
    /// Neighbour calls this with a corner array that already holds the two heights shared with the
    /// previous cell, so those are not read from the grid again.
    /// </summary>
    private ContourCell(ElevationGrid grid, int column, int row, int? edge, double[] corners, double level)
    {
        this.column = column;
        this.row = row;
        this.edge = edge;
        this.grid = grid;
        this.level = level;
        this.corners = corners;
        hasCrossing = Corners().Any(value => value == grid.GetNoDataValue());
    }

    public int Column()
    {
        return column;
    }

    public int Row()
    {
        return row;
    }

    public int? Edge()
    {
        return edge;
    }

    public double[] Corners()
    {
        return corners;
    }

    public bool HasCrossing()
    {
        return hasCrossing;
    }

    /// <summary>
    /// Returns the crossing point on the exit edge together with the cell beyond that edge. Returns
    /// null when a corner is no-data, or when no edge other than the entry edge crosses level.
    /// </summary>
    public Tuple<Point2D, ContourCell> TraceNext(IMeasurementSource source)
    {
        if (HasCrossing())
        {
            return null;
        }

        int exitEdge = -1;
        // Saddle case: corners 0 and 2 are above level and corners 1 and 3 are below. The curve
        // passes through the cell twice, so the entry edge fixes the exit, pairing edge 0 with 1
        // and edge 2 with 3. With no entry edge, edge 0 is taken.
        if (level < Corners()[0] && level < Corners()[2] && level > Corners()[1] && level > Corners()[3])
        {
            if (!Edge().HasValue)
            {
                exitEdge = 0;
            }
            else
            {
                switch (Edge().Value)
                {
                    case 0:
                        exitEdge = 1;
                        break;
                    case 1:
                        exitEdge = 0;
                        break;
                    case 2:
                        exitEdge = 3;
                        break;
                    case 3:
                        exitEdge = 2;
                        break;
                    default:
                        throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973150161), Edge().Value));
                }
            }
        }
        else if (level < Corners()[1] && level < Corners()[3] && level > Corners()[0] && level > Corners()[2])
        {
            if (!Edge().HasValue)
            {
                exitEdge = 0;
            }
            else
            {
                switch (Edge().Value)
                {
                    case 0:
                        exitEdge = 3;
                        break;
                    case 1:
                        exitEdge = 2;
                        break;
                    case 2:
                        exitEdge = 1;
                        break;
                    case 3:
                        exitEdge = 0;
                        break;
                    default:
                        throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973150161), Edge().Value));
                }
            }
        }
        else
        {
            // Edge 0 starts at corner 3, so the walk begins with that corner as the previous
            // value.
            double previous = Corners()[3];
            bool found = false;
            for (int index = 0; index < 4; index++)
            {
                double current = Corners()[index];
                if (Edge() != index)
                {
                    // An edge crosses when its two ends lie on opposite sides of level, in either
                    // direction. For example, with corners 4 and 8 at level 5, edge 2 matches
                    // because 4 < 5 and 8 >= 5.
                    if (previous < level && current >= level || current <= level && previous > level)
                    {
                        exitEdge = index;
                        found = true;
                        // The search stops at the first crossing whose end corner is off the
                        // level. A crossing that ends exactly on level is recorded, but a later
                        // crossing may replace it.
                        if (current != level)
                        {
                            break;
                        }
                    }
                }
                previous = current;
            }

            // If no edge other than the entry edge crosses, level lies outside the range of the
            // remaining corners and the trace ends here.
            if (!found)
            {
                return null;
            }
        }

        (double start, double end) = EdgeValues(exitEdge);
        // Fraction of the way from the edge's start corner to its end corner. With start 4, end 8
        // and level 5 it is 0.25, and on edge 2 the point becomes (column + 0.25, row + 1).
        double fraction = (level - start) / (end - start);
        Point2D point = InterpolateEdge(exitEdge, fraction);
        ContourCell next = Neighbour(exitEdge, source);
        return new Tuple<Point2D, ContourCell>(point, next);
    }

    /// <summary>
    /// Steps back across the entry edge without computing a point. Returns null for a no-data cell
    /// or for a cell with no entry edge.
    /// </summary>
    public ContourCell Advance(IMeasurementSource source)
    {
        if (HasCrossing() || !Edge().HasValue)
        {
            return null;
        }

        return Neighbour(Edge().Value, source);
    }

    /// <summary>
    /// A height exactly equal to level is lowered by 0.001, so at level 10 a corner of 10 reads
    /// 9.999. This keeps every corner strictly above or below level for the saddle tests, which use
    /// strict comparisons.
    /// </summary>
    private static double SampleCorner(ElevationGrid grid, int row, int column, double level)
    {
        double value = GridExtensions.ValueAt(grid, row, column);
        if (value == level)
        {
            value -= 0.001;
        }
        return value;
    }

    /// <summary>
    /// Builds the cell across exitEdge, entered through the opposite edge (0 pairs with 2, 1 with
    /// 3). The new row or column is one step away. When that step leaves this grid, source supplies
    /// the grid covering the bounds shifted by one height or width, and the index wraps to the
    /// matching far side.
    /// </summary>
    private ContourCell Neighbour(int exitEdge, IMeasurementSource source)
    {
        Rectangle2 bounds = grid.GetBounds();
        int rowCount = GridExtensions.GetRowCount(grid);
        int nextColumn;
        int nextRow;
        int entryEdge;
        ElevationGrid target;
        double[] nextCorners;
        switch (exitEdge)
        {
            case 0:
                nextColumn = Column();
                nextRow = Row() - 1;
                entryEdge = 2;
                if (nextRow >= 0)
                {
                    target = grid;
                }
                else
                {
                    // These bounds are moved toward smaller Y by one full height. The new cell
                    // lies in the last row of cells, rowCount - 2, because a cell spans two sample
                    // rows.
                    Rectangle2 below = new Rectangle2(bounds.GetMinX(), bounds.GetMinY() - bounds.GetHeight(), bounds.GetMaxX(), bounds.GetMinY());
                    target = source.GetSampleAt(below, rowCount);
                    nextRow = rowCount - 2;
                }
                // The previous cell's corners 0 and 3 become corners 1 and 2 here, since they lie
                // on the edge both cells share.
                nextCorners = new double[]
                {
                    SampleCorner(target, nextRow, nextColumn, level),
                    Corners()[0],
                    Corners()[3],
                    SampleCorner(target, nextRow, nextColumn + 1, level)
                };
                break;
            case 1:
                nextColumn = Column() - 1;
                nextRow = Row();
                entryEdge = 3;
                if (nextColumn >= 0)
                {
                    target = grid;
                }
                else
                {
                    Rectangle2 left = new Rectangle2(bounds.GetMinX() - bounds.GetWidth(), bounds.GetMinY(), bounds.GetMinX(), bounds.GetMaxY());
                    target = source.GetSampleAt(left, rowCount);
                    // rowCount also bounds the column index here, so the wrapped column is
                    // rowCount - 2.
                    nextColumn = rowCount - 2;
                }
                nextCorners = new double[]
                {
                    SampleCorner(target, nextRow, nextColumn, level),
                    SampleCorner(target, nextRow + 1, nextColumn, level),
                    Corners()[1],
                    Corners()[0]
                };
                break;
            case 2:
                nextColumn = Column();
                nextRow = Row() + 1;
                entryEdge = 0;
                // The last cell row is rowCount - 2. Beyond it, the grid covering larger Y is
                // fetched and the trace resumes at row 0.
                if (nextRow <= rowCount - 2)
                {
                    target = grid;
                }
                else
                {
                    Rectangle2 above = new Rectangle2(bounds.GetMinX(), bounds.GetMaxY(), bounds.GetMaxX(), bounds.GetMaxY() + bounds.GetHeight());
                    target = source.GetSampleAt(above, rowCount);
                    nextRow = 0;
                }
                nextCorners = new double[]
                {
                    Corners()[1],
                    SampleCorner(target, nextRow + 1, nextColumn, level),
                    SampleCorner(target, nextRow + 1, nextColumn + 1, level),
                    Corners()[2]
                };
                break;
            case 3:
                nextColumn = Column() + 1;
                nextRow = Row();
                entryEdge = 1;
                if (nextColumn <= rowCount - 2)
                {
                    target = grid;
                }
                else
                {
                    Rectangle2 right = new Rectangle2(bounds.GetMaxX(), bounds.GetMinY(), bounds.GetMaxX() + bounds.GetWidth(), bounds.GetMaxY());
                    target = source.GetSampleAt(right, rowCount);
                    nextColumn = 0;
                }
                nextCorners = new double[]
                {
                    Corners()[3],
                    Corners()[2],
                    SampleCorner(target, nextRow + 1, nextColumn + 1, level),
                    SampleCorner(target, nextRow, nextColumn + 1, level)
                };
                break;
            default:
                throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973150161), exitEdge));
        }

        return new ContourCell(target, nextColumn, nextRow, entryEdge, nextCorners, level);
    }

    /// <summary>
    /// Returns the heights at the start and end of edge exitEdge. For edge 0 the start index wraps
    /// from -1 to corner 3.
    /// </summary>
    private (double, double) EdgeValues(int exitEdge)
    {
        int previous = exitEdge - 1;
        if (previous == -1)
        {
            previous = 3;
        }
        return (Corners()[previous], Corners()[exitEdge]);
    }

    /// <summary>
    /// Maps a fraction along the edge to cell coordinates, following each edge's direction from its
    /// start corner. Edge 0 runs from column + 1 back to column, and edge 3 runs from row + 1 back
    /// to row. GridExtensions.ToGridPoint then turns the result into a point, taking y (row) before
    /// x (column).
    /// </summary>
    private Point2D InterpolateEdge(int exitEdge, double fraction)
    {
        double x;
        double y;
        switch (exitEdge)
        {
            case 0:
                x = Column() + 1 - fraction;
                y = Row();
                break;
            case 1:
                x = Column();
                y = Row() + fraction;
                break;
            case 2:
                x = Column() + fraction;
                y = Row() + 1;
                break;
            case 3:
                x = Column() + 1;
                y = Row() + 1 - fraction;
                break;
            default:
                throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973150161), exitEdge));
        }
        return GridExtensions.ToGridPoint(grid, y, x);
    }
}
