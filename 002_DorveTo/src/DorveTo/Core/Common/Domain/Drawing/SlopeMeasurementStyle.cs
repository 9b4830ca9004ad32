/*
 * Serializable slope display styles; the default value is RatioAndSlope, the zero member.
 */
namespace DorveTo.Core.Common.Domain.Drawing
{
    using System;

    [Serializable]
    enum SlopeMeasurementStyle
    {
        RatioAndSlope,
        Ratio,
        Slope
    }
}
