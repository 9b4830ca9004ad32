using MigraDocCore.DocumentObjectModel;

/// <summary>
/// Fixed names: the report's paragraph styles (MigraDoc's predefined styles that the report
/// restyles, and the two styles it adds on top of Normal) and the message of a run that the user cancelled.
/// </summary>
internal static class Strings
{
    public const string DocumentMainStyleName = StyleNames.Normal;

    public const string DocumentHeadingStyleName = StyleNames.Heading1;

    public const string DocumentChapterStyleName = StyleNames.Heading2;

    public const string DocumentSmallHeadingStyleName = StyleNames.Heading3;

    public const string DocumentResultStyleName = StyleNames.Header;

    public const string DocumentResultMissingStyleName = StyleNames.Footer;

    public const string CertificationGlossReferenceStyleName = "CertificationGlossReference";

    public const string CertificationGlossTOCStyleName = "CertificationGlossTOC";

    public const string User_terminated = "User terminated";
}
