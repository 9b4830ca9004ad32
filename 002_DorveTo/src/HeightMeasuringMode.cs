using DorveTo.Core.Common.Domain.Input;

/// <summary>
/// Height measuring always takes two points.
/// </summary>
internal sealed class HeightMeasuringMode : MeasurementToolBase
{
    protected override MeasurementKind ResolveTextStyle() => MeasurementKind.Height;

    protected override bool IsTwoPointMode() => true;

    protected override InputMode ReadInputMode() => InputMode.HeightMeasuring;
}
