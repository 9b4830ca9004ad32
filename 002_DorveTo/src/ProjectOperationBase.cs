using System.Threading.Tasks;

/// <summary>
/// An operation over the saved items of a project: each saved item calls the overload for its own
/// kind. An operation that leaves a kind alone keeps the default, which does nothing.
/// </summary>
internal abstract class ProjectOperationBase
{
    public virtual Task RunLkaOperation(PointSymbolStyle3 item) => Task.CompletedTask;

    public virtual Task RunJxsOperation(PolylineStyle item) => Task.CompletedTask;

    public virtual Task RunGhiOperation(PolygonStyle item) => Task.CompletedTask;

    public virtual Task RunIkhOperation(TinEntity item) => Task.CompletedTask;

    public virtual Task RunFgvOperation(ContourStyle item) => Task.CompletedTask;

    public virtual Task RunHrjOperation(ClipItem item) => Task.CompletedTask;

    public virtual Task RunFsyOperation(RasterLayerSettings item) => Task.CompletedTask;

    public virtual Task RunFuuOperation(TinTerrainModifier2 item) => Task.CompletedTask;

    public virtual Task RunKddOperation(OffsetEntity item) => Task.CompletedTask;

    public virtual Task RunMklOperation(SlopeMeasurementAnnotation item) => Task.CompletedTask;

    public virtual Task RunFqmOperation(PositionEntity item) => Task.CompletedTask;

    public virtual Task RunGmrOperation(CutFillEntity item) => Task.CompletedTask;

    public virtual Task RunLzyOperation(VolumeEntity item) => Task.CompletedTask;

    public virtual Task RunFuvOperation(PointSymbolStyle item) => Task.CompletedTask;

    public virtual Task RunFjzOperation(ProfileEntity item) => Task.CompletedTask;

    public virtual Task RunMhlOperation(ClipAreaEntity item) => Task.CompletedTask;
}
