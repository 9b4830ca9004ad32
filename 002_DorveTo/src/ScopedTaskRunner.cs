/// <summary>
/// Hands a coordinate event handler to the received items.
/// </summary>
internal sealed class ScopedTaskRunner : IItemReceiver
{
    private readonly IPagedSource pagedSource;
    private readonly IFlightController flightController;
    private readonly ICoordinateSystemFactory2 coordinateSystemFactory;
    private readonly IDocumentModel documentModel;
    private readonly IHorizontalSystemProvider horizontalSystemProvider;
    private readonly IViewportService viewportService;

    public ScopedTaskRunner(IPagedSource pagedSource, IFlightController flightController, ICoordinateSystemFactory2 coordinateSystemFactory, IDocumentModel documentModel, IHorizontalSystemProvider horizontalSystemProvider, IViewportService viewportService)
    {
        this.pagedSource = pagedSource;
        this.flightController = flightController;
        this.coordinateSystemFactory = coordinateSystemFactory;
        this.documentModel = documentModel;
        this.horizontalSystemProvider = horizontalSystemProvider;
        this.viewportService = viewportService;
    }

    void IItemReceiver.Receive(IPropertyProvider item)
    {
        // The source is disposed when Receive returns, so the handler holds it beyond its using
        // scope.
        using (IMeasurementSource source = pagedSource.GetItemAt(null, 100))
        {
            // The current horizontal system and the document's Y range are read once and fixed
            // into the handler.
            CoordinateEventHandler handler = new CoordinateEventHandler(source, flightController, viewportService, coordinateSystemFactory, horizontalSystemProvider.GetHorizontalSystem(), documentModel.GetMinY(), documentModel.ElevationCeiling());
            item.Accept(handler);
        }
    }
}
