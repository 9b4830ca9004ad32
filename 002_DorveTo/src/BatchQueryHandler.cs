/// <summary>
/// Stores a batch of descriptions under a query and returns a cache keyed by their list positions,
/// loads documents from a path through the model loader, and paints elevation differences onto a
/// grid. The colouriser is built once with colours, thresholds, a spatial index and two measurement
/// sources. Attach finds the part of the grid that overlaps the index and samples both sources over
/// that part. It then turns each difference beyond a threshold into a colour and writes it into the
/// grid, either directly or as a per-cell transform. Dispose releases both measurement sources.
/// </summary>
internal sealed class BatchQueryHandler : IRequestSubmitter
{
    private readonly IStatusMonitor statusMonitor;
    private readonly IEntryStore2 entryStore;

    public BatchQueryHandler(IStatusMonitor statusMonitor, IEntryStore2 entryStore)
    {
        this.statusMonitor = statusMonitor;
        this.entryStore = entryStore;
    }

    /// <summary>
    /// Each holder is keyed by its position in the list. The positions are stored under the query
    /// first. The returned cache gets the holder-to-position map so it can relate holders back to
    /// the saved entries.
    /// </summary>
    async global::System.Threading.Tasks.Task<IAnimationPlayer> IRequestSubmitter.SubmitRequest(global::System.Collections.Generic.List<DescriptionHolder> items, string query, bool overwrite)
    {
        global::System.Collections.Generic.Dictionary<int, ItemDescriptor> descriptors = new global::System.Collections.Generic.Dictionary<int, ItemDescriptor>();
        global::System.Collections.Generic.Dictionary<DescriptionHolder, int> indices = new global::System.Collections.Generic.Dictionary<DescriptionHolder, int>();
        // The holder map uses Dictionary.Add, so a holder that appears twice throws before
        // anything is saved.
        for (int index = 0; index < items.Count; index++)
        {
            DescriptionHolder item = items[index];
            descriptors.Add(index, new ItemDescriptor(index, item.Description));
            indices.Add(item, index);
        }
        // The save is awaited before the cache is built, so a failing save propagates and no cache
        // is returned.
        await entryStore.SaveEntriesAsync(query, descriptors, overwrite);
        return new PriceFeedCache(statusMonitor, entryStore, indices);
    }
}

internal sealed class DocumentLoader:
  IItemLookup
{
    /// <summary>
    /// The extension is lower-cased, so its case does not matter. Any other extension is rejected
    /// with an InvalidOperationException whose message ends with the extension that was found.
    /// </summary>
    Document2 IItemLookup.FindItem(string path)
    {
        string extension;
        extension = global::System.IO.Path.GetExtension(path).ToLower();
        if (!extension.Equals(StringResolver.ResolveString(-1973129546)))
        {
            throw new global::System.InvalidOperationException(StringResolver.ResolveString(-1973129539) + extension);
        }
        Document2 document;
        document = ObjFileLoader.LoadModel(path, false);
        return document;
    }
    /// <summary>
    /// Unlike FindItem, no extension check is made, and true rather than false is passed to the
    /// loader.
    /// </summary>
    Document2 IItemLookup.FindItemOrDefault(string path)
    {
        Document2 document;
        document = ObjFileLoader.LoadModel(path, true);
        return document;
    }
}

/// <summary>
/// Colours grid cells by how far a compare sample rises above or falls below a base sample at the
/// same point, inside the area covered by the bucket index.
/// </summary>
internal sealed class ThresholdColorizer:
  IDisposableSubscription,
  global::System.IDisposable
{
    private readonly float blendFactor;
    private readonly global::DorveTo.Core.Common.Toolkit.Color.Color negativeStartColor;
    private readonly global::DorveTo.Core.Common.Toolkit.Color.Color positiveStartColor;
    private readonly global::DorveTo.Core.Common.Toolkit.Color.Color negativeEndColor;
    private readonly global::DorveTo.Core.Common.Toolkit.Color.Color positiveEndColor;
    /// <summary>
    /// A difference starts colouring once it reaches its threshold and reaches its end colour at
    /// the matching limit. Differences past the limit are clamped to the end colour.
    /// </summary>
    private readonly double negativeThreshold;
    private readonly double positiveThreshold;
    private readonly double negativeLimit;
    private readonly double positiveLimit;
    private readonly SpatialBucketIndex bucketIndex;
    /// <summary>
    /// Computed once from all items in the index. When it is null, GetVisibleRange uses the whole
    /// grid.
    /// </summary>
    private readonly Rectangle2 bounds;
    private readonly IMeasurementSource baseSource;
    private readonly IMeasurementSource compareSource;

    public ThresholdColorizer(float blendFactor, global::DorveTo.Core.Common.Toolkit.Color.Color negativeStartColor, global::DorveTo.Core.Common.Toolkit.Color.Color positiveStartColor, global::DorveTo.Core.Common.Toolkit.Color.Color negativeEndColor, global::DorveTo.Core.Common.Toolkit.Color.Color positiveEndColor, double negativeThreshold, double positiveThreshold, double negativeLimit, double positiveLimit, SpatialBucketIndex bucketIndex, IMeasurementSource baseSource, IMeasurementSource compareSource)
    {
        this.blendFactor = blendFactor;
        this.negativeStartColor = negativeStartColor;
        this.positiveStartColor = positiveStartColor;
        this.negativeEndColor = negativeEndColor;
        this.positiveEndColor = positiveEndColor;
        this.negativeThreshold = negativeThreshold;
        this.positiveThreshold = positiveThreshold;
        this.negativeLimit = negativeLimit;
        this.positiveLimit = positiveLimit;
        this.bucketIndex = bucketIndex;
        bounds = GeometryExtensions5.ToShape(bucketIndex.GetAllItems());
        this.baseSource = baseSource;
        this.compareSource = compareSource;
    }

    /// <summary>
    /// Works only on the cells returned by GetVisibleRange. It leaves the grid untouched when that
    /// range is null, has no area, or when BuildOverlay finds nothing to colour.
    /// </summary>
    void IDisposableSubscription.Attach(SurveyGrid grid)
    {
        global::DorveTo.Core.Common.Toolkit.Color.Color[,] colors = grid.GetColors();
        int rows = colors.GetLength(0);
        int columns = colors.GetLength(1);
        global::System.Tuple<GridRange, Rectangle2> range = GetVisibleRange(grid.GetSettings(), columns, rows);
        if (range == null)
        {
            return;
        }
        GridRange cells = range.Item1;
        Rectangle2 area = range.Item2;
        if (area.GetWidth() <= 0d || area.GetHeight() <= 0d)
        {
            return;
        }
        // The range is inclusive. Columns 2 through 5 give a count of 4, and the overlay is built
        // at exactly that size, so overlay[row, column] lines up with grid cell (first + column,
        // third + row).
        int rowCount = cells.GetFourth() - cells.GetThird() + 1;
        int columnCount = cells.GetSecond() - cells.GetFirst() + 1;
        global::DorveTo.Core.Common.Toolkit.Color.Color[,] overlay = BuildOverlay(area, rowCount, columnCount);
        if (overlay == null)
        {
            return;
        }
        // With a positive blend factor, the overlay is applied later through a per-cell transform.
        // Otherwise it is written straight into the colour array.
        bool blend = blendFactor > 0f;
        for (int row = 0; row < rowCount; row++)
        {
            int gridRow = cells.GetThird() + row;
            for (int column = 0; column < columnCount; column++)
            {
                int gridColumn = cells.GetFirst() + column;
                // Only cells still holding the grid's ColorA are changed, and transparent overlay
                // cells are skipped. Cells below the thresholds or outside the index therefore
                // keep their current state.
                if (colors[gridRow, gridColumn] == grid.GetColorA())
                {
                    ColorBlendContext blendContext = new ColorBlendContext();
                    blendContext.owner = this;
                    blendContext.originalColor = overlay[row, column];
                    if (blendContext.originalColor.Alpha != 0)
                    {
                        FallbackColorContext fallbackContext = new FallbackColorContext();
                        fallbackContext.blendContext = blendContext;
                        fallbackContext.fallbackFunc = grid.GetTransforms()[gridRow, gridColumn];
                        if (blend)
                        {
                            // An existing transform is wrapped rather than replaced, so it still
                            // runs after the blend. Because the cell already had a transform, the
                            // cursor index stays the same.
                            if (fallbackContext.fallbackFunc != null)
                            {
                                grid.GetTransforms()[gridRow, gridColumn] = new global::System.Func<global::DorveTo.Core.Common.Toolkit.Color.Color, global::DorveTo.Core.Common.Toolkit.Color.Color>(fallbackContext.ResolveFallback);
                            }
                            else
                            {
                                // The cell gains a transform where it had none, so the cursor
                                // index is raised by one.
                                grid.GetTransforms()[gridRow, gridColumn] = new global::System.Func<global::DorveTo.Core.Common.Toolkit.Color.Color, global::DorveTo.Core.Common.Toolkit.Color.Color>(fallbackContext.blendContext.ResolveBlend);
                                grid.SetCursorIndex(grid.GetCursorIndex() + 1);
                            }
                        }
                        else
                        {
                            // Every cell painted directly lowers the point count by one.
                            grid.SetPointCount(grid.GetPointCount() - 1);
                            if (fallbackContext.fallbackFunc != null)
                            {
                                // A pending transform is applied once to the overlay colour and
                                // then cleared, so the cursor index drops by one to match.
                                colors[gridRow, gridColumn] = fallbackContext.fallbackFunc.Invoke(fallbackContext.blendContext.originalColor);
                                grid.GetTransforms()[gridRow, gridColumn] = null;
                                grid.SetCursorIndex(grid.GetCursorIndex() - 1);
                            }
                            else
                            {
                                colors[gridRow, gridColumn] = fallbackContext.blendContext.originalColor;
                            }
                            // Painting stops as soon as the grid reports it is at its start, even
                            // if more cells remain in the range.
                            if (grid.IsAtStart())
                            {
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    void global::System.IDisposable.Dispose()
    {
        // Both measurement sources are released here, so the colouriser must not be attached again
        // after disposal.
        baseSource.Dispose();
        compareSource.Dispose();
    }

    /// <summary>
    /// Returns a rows-by-columns colour array, or null when no cell reached a threshold.
    /// </summary>
    private global::DorveTo.Core.Common.Toolkit.Color.Color[,] BuildOverlay(Rectangle2 area, int rows, int columns)
    {
        // The sample points span the area end to end. For example, a width of 100 with 5 columns
        // gives a step of 25.
        double rowStep = area.GetHeight() / (rows - 1);
        double columnStep = area.GetWidth() / (columns - 1);
        ElevationGrid baseGrid = baseSource.GetSampleBlock(area, columns, rows);
        ElevationGrid compareGrid = compareSource.GetSampleBlock(area, columns, rows);
        global::DorveTo.Core.Common.Toolkit.Color.Color[,] result = new global::DorveTo.Core.Common.Toolkit.Color.Color[rows, columns];
        double positiveRange = positiveLimit - positiveThreshold;
        double negativeRange = negativeLimit - negativeThreshold;
        bool anyColored = false;
        global::System.Func<int, double> columnToX = FunctionFactory.MakeDistanceLinearFunction(area, columnStep);
        global::System.Func<int, double> rowToY = FunctionFactory.MakeHeightLinearFunction(area, rowStep);
        for (int row = 0; row < rows; row++)
        {
            double y = rowToY.Invoke(row);
            for (int column = 0; column < columns; column++)
            {
                double x = columnToX.Invoke(column);
                // Alpha 0 marks a cell with nothing to paint; Attach skips such cells.
                global::DorveTo.Core.Common.Toolkit.Color.Color color = global::DorveTo.Core.Common.Toolkit.Color.Color.FromArgb(0, 0, 0, 0);
                if (bucketIndex.Contains(new Point2D(x, y)))
                {
                    float baseValue = baseGrid.GetHeights()[row, column];
                    float compareValue = compareGrid.GetHeights()[row, column];
                    float difference;
                    // A sample equal to its grid's no-data value counts as having no reading, so the
                    // difference is forced to 0 and the cell stays transparent instead of being
                    // coloured from a meaningless value.
                    if (baseValue == baseGrid.GetNoDataValue() || compareValue == compareGrid.GetNoDataValue())
                    {
                        difference = 0f;
                    }
                    else
                    {
                        difference = compareValue - baseValue;
                    }
                    if (difference > 0f)
                    {
                        // For a threshold of 1 and a limit of 3, a difference of 2 gives a
                        // fraction of 0.5, and a difference of 5 gives 2, which is clamped to 1.
                        // Positive differences below the threshold stay transparent.
                        if (difference >= positiveThreshold)
                        {
                            float fraction = (float)((difference - positiveThreshold) / positiveRange);
                            fraction = global::System.Math.Min(1f, global::System.Math.Max(0f, fraction));
                            color = global::DorveTo.Core.Common.Facade.ColorFacade.Lerp(positiveStartColor, positiveEndColor, fraction);
                            anyColored = true;
                        }
                    }
                    else if (difference < 0f && difference <= negativeThreshold)
                    {
                        // Both terms are negative here. For a threshold of -1 and a limit of -3, a
                        // difference of -2 gives -1 / -2 = 0.5, so the fraction still grows as the
                        // difference moves toward the limit.
                        float fraction = (float)((difference - negativeThreshold) / negativeRange);
                        fraction = global::System.Math.Min(1f, global::System.Math.Max(0f, fraction));
                        color = global::DorveTo.Core.Common.Facade.ColorFacade.Lerp(negativeStartColor, negativeEndColor, fraction);
                        anyColored = true;
                    }
                }
                result[row, column] = color;
            }
        }
        // Returning null lets Attach skip the whole paint pass when no cell would change.
        if (!anyColored)
        {
            return null;
        }
        return result;
    }

    /// <summary>
    /// Returns the inclusive cell range (first column, last column, first row, last row) covered by
    /// the overlap of the grid area and the index bounds, together with an area snapped to those
    /// cells. Returns null when they do not overlap.
    /// </summary>
    private global::System.Tuple<GridRange, Rectangle2> GetVisibleRange(Rectangle2 area, int columns, int rows)
    {
        int lastRow = rows - 1;
        int lastColumn = columns - 1;
        if (bounds == (Rectangle2)null)
        {
            // Without bounds, every cell is used and the grid area is returned unchanged.
            return new global::System.Tuple<GridRange, Rectangle2>(new GridRange(0, lastColumn, 0, lastRow), area);
        }
        Rectangle2 overlap = GeometryExtensions.Intersection(area, bounds);
        if (overlap == (Rectangle2)null || (overlap.GetWidth() <= 0d || overlap.GetHeight() <= 0d))
        {
            return null;
        }
        // These four functions turn the overlap rectangle into the first and last column and row
        // indexes on the grid's lattice.
        global::System.Func<Rectangle2, int> firstColumnOf = FunctionFactory.MakeArgumentBin(area, columns);
        global::System.Func<Rectangle2, int> lastColumnOf = FunctionFactory.MakeTimeBinIndex(area, columns);
        global::System.Func<Rectangle2, int> firstRowOf = FunctionFactory.MakeHeightBin(area, rows);
        global::System.Func<Rectangle2, int> lastRowOf = FunctionFactory.MakeTimeBinClamp(area, rows);
        int firstColumn = firstColumnOf.Invoke(overlap);
        int endColumn = lastColumnOf.Invoke(overlap);
        int firstRow = firstRowOf.Invoke(overlap);
        int endRow = lastRowOf.Invoke(overlap);
        GridRange cells = new GridRange(firstColumn, endColumn, firstRow, endRow);
        double width = area.GetWidth();
        double height = area.GetHeight();
        // This uses the same step rule as BuildOverlay, so the snapped area puts its samples
        // exactly on the grid's cell positions.
        double columnStep = width / (columns - 1);
        double rowStep = height / (rows - 1);
        global::System.Func<int, double> columnToX = FunctionFactory.MakeDistanceLinearFunction(area, columnStep);
        global::System.Func<int, double> rowToY = FunctionFactory.MakeHeightLinearFunction(area, rowStep);
        double left = columnToX.Invoke(cells.GetFirst());
        // The right and bottom edges are taken at the last index, so the returned area ends on the
        // last cell in the range.
        double right = columnToX.Invoke(cells.GetSecond());
        double top = rowToY.Invoke(cells.GetThird());
        double bottom = rowToY.Invoke(cells.GetFourth());
        Rectangle2 cellArea = new Rectangle2(left, top, right, bottom);
        return new global::System.Tuple<GridRange, Rectangle2>(cells, cellArea);
    }

    /// <summary>
    /// Holds a cell's earlier transform so it can be chained after the overlay blend.
    /// </summary>
    private sealed class FallbackColorContext
    {
        public global::System.Func<global::DorveTo.Core.Common.Toolkit.Color.Color, global::DorveTo.Core.Common.Toolkit.Color.Color> fallbackFunc;
        public ColorBlendContext blendContext;

        internal global::DorveTo.Core.Common.Toolkit.Color.Color ResolveFallback(global::DorveTo.Core.Common.Toolkit.Color.Color color)
        {
            // When the incoming colour is transparent, the earlier transform is applied to the
            // overlay colour alone. Otherwise it is applied to the mix of the incoming and overlay
            // colours.
            if (color.Alpha == 0)
            {
                return fallbackFunc.Invoke(blendContext.originalColor);
            }
            return fallbackFunc.Invoke(global::DorveTo.Core.Common.Facade.ColorFacade.Lerp(color, blendContext.originalColor, blendContext.owner.blendFactor));
        }
    }

    /// <summary>
    /// Holds a cell's overlay colour and the colouriser whose blend factor mixes it into the colour
    /// the grid supplies later.
    /// </summary>
    private sealed class ColorBlendContext
    {
        public global::DorveTo.Core.Common.Toolkit.Color.Color originalColor;
        public ThresholdColorizer owner;

        internal global::DorveTo.Core.Common.Toolkit.Color.Color ResolveBlend(global::DorveTo.Core.Common.Toolkit.Color.Color color)
        {
            // When the incoming colour is transparent there is nothing to mix with, so the overlay
            // colour is returned as is.
            if (color.Alpha == 0)
            {
                return originalColor;
            }
            return global::DorveTo.Core.Common.Facade.ColorFacade.Lerp(color, originalColor, owner.blendFactor);
        }
    }
}
