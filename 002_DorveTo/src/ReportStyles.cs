using DorveTo.Core.Resources;
using MigraDocCore.DocumentObjectModel;

/// <summary>
/// Line widths are in millimetres; fonts and spacing below are in points.
/// </summary>
internal static class ReportStyles
{
    public static Unit ThinLineWidth() { return Unit.FromMillimeter(0.2); }
    public static Color DarkGrayColor() { return Colors.DarkGray; }
    public static Unit ThickRuleWidth() { return Unit.FromMillimeter(0.3); }
    public static Color BlackColor() { return Colors.Black; }
    public static Color MutedGray() { return Colors.Gray; }
    public static Unit BorderWidth() { return Unit.FromMillimeter(0.2); }
    public static Unit TableBorderWidth() { return Unit.FromMillimeter(0.2); }
    public static Unit ThickLineWidth() { return Unit.FromMillimeter(0.5); }
    public static Color HeaderGray() { return Colors.Gray; }
    public static Color FooterGray() { return Colors.Gray; }

    /// <summary>
    /// The two styles added at the end are based on the main style, so they pick up the Verdana 10
    /// pt font set here unless they override it.
    /// </summary>
    public static void ApplyDocumentStyles(Document document)
    {
        // First, create overall style

        // Get the predefined style Normal.
        Style style = document.Styles[Strings.DocumentMainStyleName];
        // Because all styles are derived from Normal, the next line changes the 
        // font of the whole document. Or, more exactly, it changes the font of
        // all styles and paragraphs that do not redefine the font.
        style.Font.Name = "Verdana";
        // Every style that does not set its own size inherits 10 pt.
        style.Font.Size = Unit.FromPoint(10);

        // Heading1 to Heading6 are predefined styles with an outline level.
        Style s = document.Styles[Strings.DocumentHeadingStyleName];
        s.Font.Size = Unit.FromPoint(20);
        s.Font.Bold = false;
        // Each paragraph in this style starts on a new page.
        s.ParagraphFormat.PageBreakBefore = true;
        s.ParagraphFormat.SpaceAfter = Unit.FromPoint(10);

        Style s2 = document.Styles[Strings.DocumentChapterStyleName];
        s2.Font.Size = Unit.FromPoint(14);
        s2.Font.Bold = false;
        s2.Font.Color = Colors.DimGray;
        s2.ParagraphFormat.PageBreakBefore = false;
        s2.ParagraphFormat.SpaceBefore = Unit.FromPoint(10);
        s2.ParagraphFormat.SpaceAfter = Unit.FromPoint(10);

        Style s3 = document.Styles[Strings.DocumentSmallHeadingStyleName];
        s3.Font.Size = Unit.FromPoint(12);
        s3.Font.Bold = false;
        s3.Font.Italic = true;
        s3.ParagraphFormat.SpaceBefore = Unit.FromPoint(6);
        s3.ParagraphFormat.SpaceAfter = Unit.FromPoint(3);

        // Predefined styles cannot be deleted.
        // Hence, you can only change or override their definition.
        // Create bold fonts to the right
        Style style1 = document.Styles[Strings.DocumentResultStyleName];
        style1.Font.Bold = true;
        // Right-aligned tab 16 cm from the left margin, so text after a tab ends at that point.
        style1.ParagraphFormat.AddTabStop(Unit.FromCentimeter(16), TabAlignment.Right);

        // Create missing values fonts to the right
        Style style2 = document.Styles[Strings.DocumentResultMissingStyleName];
        // Uses the same 16 cm position as results, but centred, so missing values sit under the
        // result column.
        style2.ParagraphFormat.AddTabStop(Unit.FromCentimeter(16), TabAlignment.Center);
        style2.Font.Color = Colors.Gray;
        style2.Font.Italic = true;

        // The second argument names the base style.
        Style style3 = document.Styles.AddStyle(Strings.CertificationGlossReferenceStyleName, Strings.DocumentMainStyleName);
        style3.ParagraphFormat.Alignment = ParagraphAlignment.Justify;
        // Border 2.5 pt wide, kept 2 pt from the text.
        style3.ParagraphFormat.Borders.Width = Unit.FromPoint(2.5);
        style3.ParagraphFormat.Borders.Distance = Unit.FromPoint(2);
        style3.ParagraphFormat.Shading.Color = Colors.SkyBlue;
        Style style4 = document.Styles.AddStyle(Strings.CertificationGlossTOCStyleName, Strings.DocumentMainStyleName);
        // Dots fill the gap up to the right-aligned entry at 16 cm.
        style4.ParagraphFormat.AddTabStop(Unit.FromCentimeter(16), TabAlignment.Right, TabLeader.Dots);
        style4.ParagraphFormat.Font.Color = Colors.Blue;
    }

    /// <summary>
    /// Each channel is passed through unchanged.
    /// </summary>
    public static Color ToMigraDocColor(this DorveTo.Core.Common.Toolkit.Color.Color color)
    {
        return new MigraDocCore.DocumentObjectModel.Color(a: color.Alpha,
            r: color.Red,
            g: color.Green,
            b: color.Blue);
    }
}
