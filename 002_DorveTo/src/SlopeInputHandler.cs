using DorveTo.Core.Common.Domain.Input;

/// <summary>
/// A slope measurement taken between two picked points.
/// </summary>
internal sealed class SlopeInputHandler : MeasurementToolBase
{
    protected override MeasurementKind ResolveTextStyle()
    {
        return MeasurementKind.Slope;
    }

    protected override bool IsTwoPointMode()
    {
        return true;
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.SlopeMeasuring;
    }
}
