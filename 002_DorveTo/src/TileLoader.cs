internal sealed partial class TileLoader : ISelectionModel
{
    private readonly IGeometryFactory geometryFactory;
    private readonly IMeasurementSource measurementSource;
    private readonly IRasterGrid rasterGrid;
    private readonly DedicatedThreadScheduler loadScheduler;
    private readonly DedicatedThreadScheduler fetchScheduler;
    private global::System.Threading.Tasks.Task<ChangeSet> pending;
    private global::System.Threading.CancellationTokenSource cancellation;

    public TileLoader(IPagedSource pagedSource, IJobSource jobSource, IGeometryFactory factory)
    {
        geometryFactory = factory;
        measurementSource = pagedSource.GetItemAt(null, 100);
        rasterGrid = jobSource.GetBatch(null);
        loadScheduler = new DedicatedThreadScheduler(StringResolver.ResolveString(-1973128397), global::System.Threading.CancellationToken.None);
        loadScheduler.StartWorker();
        fetchScheduler = new DedicatedThreadScheduler(StringResolver.ResolveString(-1973127983), global::System.Threading.CancellationToken.None);
        fetchScheduler.StartWorker();
        cancellation = new global::System.Threading.CancellationTokenSource();
    }

    bool ISelectionModel.HasSelection()
    {
        return pending != null;
    }

    void ISelectionModel.Select(TemplateItemsHolder item)
    {
        StopPending();
        pending = global::System.Threading.Tasks.Task.Run(() => BuildTable(item, cancellation.Token));
    }

    ChangeSet ISelectionModel.GetSelection()
    {
        if (pending?.IsCompleted ?? false)
        {
            ChangeSet result = null;
            if (pending.Status == global::System.Threading.Tasks.TaskStatus.RanToCompletion)
                result = pending.Result;

            StopPending();
            return result;
        }

        return null;
    }

    ChangeSet ISelectionModel.GetSelectionFor(TemplateItemsHolder item)
    {
        StopPending();
        return BuildTable(item, default(global::System.Threading.CancellationToken));
    }

    void ISelectionModel.ClearSelection()
    {
        StopPending();
    }

    private ChangeSet BuildTable(TemplateItemsHolder item, global::System.Threading.CancellationToken token)
    {
        return PointTableBuilder.BuildPointTable(item, LoadElevationAsync, LoadContentAsync, token);
    }

    /// <summary>
    /// Samples the tile's heights, size by size cells, on the load thread and turns them into the
    /// surface's height samples between the two heights.
    /// </summary>
    private global::System.Threading.Tasks.Task<ElevationResult> LoadElevationAsync(Rectangle2 bounds, int size, float minimumHeight, float maximumHeight)
    {
        return loadScheduler.StartTaskWithResult(() =>
            geometryFactory.CreateElevation(measurementSource.GetSampleAt(bounds, size), minimumHeight, maximumHeight));
    }

    /// <summary>
    /// Reads the tile's image cells, size by size, on the fetch thread.
    /// </summary>
    private global::System.Threading.Tasks.Task<BlobContentBase> LoadContentAsync(Rectangle2 bounds, int size)
    {
        return fetchScheduler.StartTaskWithResult(() => geometryFactory.CreateContent(rasterGrid.GetCell(bounds, size)));
    }

    private void StopPending()
    {
        if (pending != null)
        {
            if (!pending.IsCompleted)
            {
                cancellation.Cancel();
                pending.Wait();
                cancellation = new global::System.Threading.CancellationTokenSource();
            }

            pending = null;
        }
    }
}
