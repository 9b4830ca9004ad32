/// <summary>
/// A set of sign-in request details that can be written to the log.
/// </summary>
internal interface ReportBase
{
}
