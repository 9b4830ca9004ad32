/*
 * Three OffsetZMethod members: OnTerrain is 0, DeltaZ is 1 and Slope is 2.
 */
namespace DorveTo.Core.Common.Domain.Input
{
    enum OffsetZMethod
    {
        OnTerrain,
        DeltaZ,
        Slope
    }
}
