using DorveTo.Core.Common.Domain.Input;

/// <summary>
/// Single-segment distance measuring: not two-point, distance text style, DistanceMeasuring input.
/// </summary>
internal sealed class DistanceMeasuringMode : MeasurementToolBase
{
    protected override MeasurementKind ResolveTextStyle() => MeasurementKind.Distance;

    protected override bool IsTwoPointMode() => false;

    protected override InputMode ReadInputMode() => InputMode.DistanceMeasuring;
}
