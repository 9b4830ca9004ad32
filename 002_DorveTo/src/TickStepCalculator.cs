#pragma warning disable
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

/// <summary>
/// Snaps a length to a nearby round value, using a step that grows with the size of the length. It
/// returns null when the length is not close enough to a multiple of that step. With autoDecimal,
/// the length is converted to display units before snapping and back to core units afterwards,
/// using the injected unit settings.
/// </summary>
internal sealed class TickStepCalculator : ISnapCalculator
{
    private readonly IUnitSettings2 positioningHelper;

    public TickStepCalculator(IUnitSettings2 positioningHelper)
    {
        this.positioningHelper = positioningHelper;
    }

    System.Nullable<double> ISnapCalculator.Snap(double lengthInCurrentUnit, bool autoDecimal)
    {
        // Zero never snaps; it returns null straight away.
        if (lengthInCurrentUnit == 0.0)
        {
            return null;
        }
        if (autoDecimal)
        {
            lengthInCurrentUnit = this.positioningHelper.LengthToDisplay(lengthInCurrentUnit);
        }
        double step;
        // Each threshold is exclusive, so exactly 100 gets step 5 rather than 10. Values of 1 or
        // less, negatives included, use 0.05.
        if (lengthInCurrentUnit > 1000.0)
        {
            step = 100.0;
        }
        else if (lengthInCurrentUnit > 500.0)
        {
            step = 50.0;
        }
        else if (lengthInCurrentUnit > 100.0)
        {
            step = 10.0;
        }
        else if (lengthInCurrentUnit > 50.0)
        {
            step = 5.0;
        }
        else if (lengthInCurrentUnit > 10.0)
        {
            step = 1.0;
        }
        else if (lengthInCurrentUnit > 5.0)
        {
            step = 0.5;
        }
        else if (lengthInCurrentUnit > 1.0)
        {
            step = 0.1;
        }
        else
        {
            step = 0.05;
        }
        // Example: 237 gets step 10 and tolerance 2.5. Its remainder 7 is neither below 2.5 nor
        // within 2.5 of 10, so the result is null. For 238.1 the remainder 8.1 lies 1.9 from 10,
        // so it snaps up to 24 × 10 = 240.
        double tolerance = step * 0.25;
        double remainder = lengthInCurrentUnit % step;
        int count = (int)(lengthInCurrentUnit / step);
        System.Nullable<double> snapped = null;
        if (remainder < tolerance)
        {
            snapped = count * step;
        }
        else if (Math.Abs(remainder - step) < tolerance)
        {
            snapped = (count + 1) * step;
        }
        if (snapped.HasValue & autoDecimal)
        {
            snapped = this.positioningHelper.LengthToCore(snapped.Value);
        }
        return snapped;
    }
}
#pragma warning restore
