/*
 * Builds a KmlExporter around a transformation from a given horizontal coordinate system to the
 * service's default horizontal system, with both systems switched to ellipsoidal height first.
 */
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;

internal sealed class CoordinateSystemConverter : ICoordinateTransform
{
    private readonly ICoordinateSystemService coordinateSystemService;

    public CoordinateSystemConverter(ICoordinateSystemService coordinateSystemService)
    {
        this.coordinateSystemService = coordinateSystemService;
    }

    ILegendWriter ICoordinateTransform.Create(HorizontalCoordinateSystem coordinateSystem)
    {
        // A null or local system yields null instead of a writer, so callers must handle a missing
        // result.
        if (coordinateSystem == null || coordinateSystem.Type == HorizontalCoordinateSystemType.Local)
        {
            return null;
        }

        HorizontalCoordinateSystem defaultSystem = coordinateSystemService.GetDefaultHorizontalSystem();
        return new KmlExporter(coordinateSystemService.CreateTransformationBetween(CoordinateSystemFacade.WithEllipsoidalHeight(coordinateSystem), CoordinateSystemFacade.WithEllipsoidalHeight(defaultSystem)));
    }
}
