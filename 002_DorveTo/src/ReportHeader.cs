/// <summary>
/// The header of a usage session report.
/// </summary>
internal sealed class ReportHeader
{
}
