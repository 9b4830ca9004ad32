/*
 * Horizontal coordinate system kinds: Projected is 0, Geographic is 1 and Local is 2.
 */
namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    enum HorizontalCoordinateSystemType
    {
        Projected,
        Geographic,
        Local
    }
}
