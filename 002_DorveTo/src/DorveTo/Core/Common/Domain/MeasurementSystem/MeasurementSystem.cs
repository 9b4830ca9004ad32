namespace DorveTo.Core.Common.Domain.MeasurementSystem
{
    /// <summary>
    /// The unit systems a project can be measured and displayed in.
    /// </summary>
    enum MeasurementSystem
    {
        Metric,
        ImperialUS,
        ImperialIntl
    }
}
