/// <summary>
/// One named figure that goes with a usage event (a count, a duration, a flag).
/// </summary>
internal interface IReportEntry
{
}
