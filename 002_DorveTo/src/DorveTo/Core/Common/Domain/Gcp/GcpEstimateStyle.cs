/*
 * Gcp estimate styles; None is 0 and so is the default value.
 */
namespace DorveTo.Core.Common.Domain.Gcp
{
    enum GcpEstimateStyle
    {
        None,
        DiskWithoutCenter,
        DiskWithCenter
    }
}
