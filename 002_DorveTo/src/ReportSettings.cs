/// <summary>
/// Which browser an interactive sign-in uses: not chosen, or the system browser.
/// </summary>
internal enum ReportSettings
{
    NotSpecified,
    System,
}
