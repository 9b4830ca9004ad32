/*
 * Maps a length unit to a fixed factor. Each unit override stores its number in one shared field,
 * which GetFactor reads back afterwards. The Degree override throws ArgumentException instead of
 * setting a factor.
 */
using System;
using DorveTo.Core.Common.Domain.MeasurementSystem;

internal sealed class LengthFactorVisitor : LengthUnitVisitor
{
    /// <summary>
    /// Starts at 0 and holds only the most recently set factor, so a reused instance reports the
    /// last unit visited.
    /// </summary>
    private double _factor;

    public double GetFactor()
    {
        return _factor;
    }

    public void SetFactor(double factor)
    {
        _factor = factor;
    }

    protected override void VisitCentimeter()
    {
        SetFactor(2500);
    }

    protected override void VisitMeter()
    {
        SetFactor(25);
    }

    protected override void VisitKilometer()
    {
        SetFactor(0.05);
    }

    protected override void VisitFoot()
    {
        SetFactor(100);
    }

    protected override void VisitYard()
    {
        // Yard uses the same factor as meter and survey yard; foot and mile also match their
        // survey forms.
        SetFactor(25);
    }

    protected override void VisitMile()
    {
        SetFactor(0.05);
    }

    protected override void VisitUSSurveyFoot()
    {
        SetFactor(100);
    }

    protected override void VisitUSSurveyYard()
    {
        SetFactor(25);
    }

    protected override void VisitUSSurveyMile()
    {
        SetFactor(0.05);
    }

    protected override void VisitDegree()
    {
        // Nothing is set here, so _factor keeps its previous value when this exception propagates.
        throw new ArgumentException(StringResolver.ResolveString(-1973049615));
    }
}
