/*
 * Builds a PDF report from a list of labelled piles and saves it to a given path. Each pile has a
 * title, a material name (its subtitle), a colour, a volume and optional density, mass and prices.
 * BuildReport sorts the piles and writes temporary images to disk: an embedded logo and one colour
 * indicator per distinct pile colour. The report is then assembled in order: a footer line, a
 * title block and a site overview with a scale bar. Optional parts follow: a material totals
 * table, a per-pile table, per-pile detail sheets and a watermark. The document is rendered,
 * saved, and the temporary images are deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using DorveTo.Core.Common.Facade;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using Unit = MigraDocCore.DocumentObjectModel.Unit;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// Implements IReportBuilder explicitly, so BuildReport can only be called through the interface;
/// every other member is a private helper reached from it.
/// </summary>
internal sealed class PdfReportGenerator : IReportBuilder
{
    /// <summary>
    /// Used to decode the company logo for its pixel size, to load embedded PNG resources, and to
    /// build the recoloured indicator images from pixel matrices.
    /// </summary>
    private readonly IImageLoader _imageLoader;

    /// <summary>
    /// ImageSource.ImageSourceImpl is a static setting, so creating any instance replaces the image
    /// source for every MigraDocCore document in the process.
    /// </summary>
    public PdfReportGenerator(
        IImageLoader imageLoader)
    {
        _imageLoader = imageLoader;
        // MigraDocCore reads the report's image files through this source.
        ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
    }

    /// <summary>
    /// Returns null when the PDF was saved, or the IOException message when saving failed. Every
    /// image in the document is added by file path, so the logo and indicator files are written
    /// first and deleted only after rendering and saving have used them.
    /// </summary>
    string IReportBuilder.BuildReport(
        string directory,
        string outputPath,
        string author,
        string email,
        string company,
        string title,
        string companyLogoPath,
        bool showMergingPage,
        bool showPileDetailsPage,
        bool showPileCheckListPage,
        bool showWatermark,
        string overviewImagePath,
        double edgeLengthWithUnit,
        UnitSet? unitSet,
        string currency,
        IReadOnlyList<ShapeLabel> _itemBillArray)
    {
        // Sorting once here gives the pile table and the detail sheets the same order; the
        // material table reorders its own rows by material name.
        _itemBillArray = SortPile(_itemBillArray);

        var generatedFilePaths = new List<string>();
        // The embedded logo is written to a unique file in the Images subfolder, and its path is
        // recorded so the cleanup loop can delete it.
        var logo = GetLogoPath(Path.Combine(directory, "Images"), "Document.Logo.png");
        generatedFilePaths.Add(logo);

        // create a color to path dictionary for late material image look-up
        var colorToPath = CreateColorToPathTable(_itemBillArray, directory);
        // Every generated indicator file is tracked for deletion as well.
        generatedFilePaths.AddRange(colorToPath.Values);

        // Create a new MigraDoc document
        var document = new Document();
        document.Info.Title = title;
        document.Info.Author = author;

        // PageFormat, PageOrientation
        document.DefaultPageSetup.PageFormat = PageFormat.A4;
        document.DefaultPageSetup.Orientation = Orientation.Portrait;
        ReportStyles.ApplyDocumentStyles(document);

        // Define a section
        var section = document.AddSection();

        // PageFormat, PageOrientation
        section.PageSetup.PageFormat = PageFormat.A4;
        section.PageSetup.Orientation = Orientation.Portrait;

        // The footer and title block come first; the overview follows on the same first page
        // without a page break.
        setDocumentHeader(section, title, company);
        setTitleBlock(section, title, author, email, company, companyLogoPath);

        setOverview(section, overviewImagePath, logo, edgeLengthWithUnit, unitSet?.LengthUnit);
        // No page break is added here; setMergingPage adds one itself when there are more than 10
        // materials.
        if (showMergingPage)
        {
            setMergingPage(section, _itemBillArray, colorToPath, unitSet, currency);
        }

        if (showPileDetailsPage)
        {
            // The pile table and the detail sheets each start on a new page.
            section.AddPageBreak();
            setPileDetailsPage(section, _itemBillArray, colorToPath, unitSet, currency);
        }

        if (showPileCheckListPage)
        {
            section.AddPageBreak();
            setPileCheckListPage(section, _itemBillArray, unitSet, currency);
        }
        
        if(showWatermark)
        {
            // The watermark lives in the section's primary header, so calling it last does not
            // affect where it appears.
            setWatermark(section);
        }

        // The false argument is MigraDoc's unicode flag, so text is rendered without Unicode
        // encoding.
        var renderer = new PdfDocumentRenderer(false);
        renderer.Document = document;
        renderer.RenderDocument();
        renderer.PdfDocument.Info.Creator = "DorveTo(dorveto.com)";
        // Only IOException becomes a return value; any other exception from Save reaches the
        // caller.
        try
        {
            renderer.PdfDocument.Save(outputPath);
        }
        catch (IOException exception)
        {
            // Returning here skips the cleanup loop, so the temporary images stay on disk when
            // saving fails.
            return exception.Message;
        }

        // clean up our resources files, fail silently
        foreach (var path in generatedFilePaths)
        {
            // Each delete is guarded on its own, so one file that cannot be removed does not stop
            // the rest.
            try
            {
                System.IO.File.Delete(path);
            }
            catch (Exception)
            {
                // fail silently because we can't do anything about it anyway
                continue; 
            }
        }
        // A null result tells the caller the report was saved.
        return null;
    }

    /// <summary>
    /// Writes into the section's primary footer: a two-column table of 130 mm and 40 mm (170 mm in
    /// total), with "title - company" on the left and the page number right-aligned.
    /// </summary>
    private static void setDocumentHeader(Section section, string title, string company)
    {
        var header = section.Footers.Primary;
        header.Style = "Header";
        var headerTable = header.AddTable();
        headerTable.Style = "Header";
        var left = headerTable.AddColumn(Unit.FromMillimeter(130));
        headerTable.AddColumn(Unit.FromMillimeter(40)).Format.Alignment = ParagraphAlignment.Right;

        // Create the left cell content
        var headerRow = headerTable.AddRow();
        headerRow.Cells[0].AddParagraph($"{title} - {company}");

        // Create the right content, Page number
        var field = headerRow.Cells[1].AddParagraph();
        // The page field is filled in by the renderer with each page's own number.
        field.AddPageField();
    }

    /// <summary>
    /// Places a 200 mm wide text frame, positioned relative to the page, in the primary header so
    /// it repeats on pages using that header. WrapStyle.Through lets the body content run over the
    /// frame instead of around it.
    /// </summary>
    private static void setWatermark(Section section)
    {
        var watermarkFrame = section.Headers.Primary.AddTextFrame();
        watermarkFrame.RelativeHorizontal = RelativeHorizontal.Page;
        watermarkFrame.RelativeVertical = RelativeVertical.Page;
        watermarkFrame.WrapFormat.Style = WrapStyle.Through;
        watermarkFrame.MarginLeft = Unit.FromMillimeter(13);
        watermarkFrame.MarginTop = Unit.FromMillimeter(10);
        watermarkFrame.Width = Unit.FromMillimeter(200);

        var watermarkText = string.Empty;
        // The resolved resource string is repeated 15 times so the text wraps over many lines of
        // the frame.
        for (var index = 0; index < 15; index++)
        {
            watermarkText += StringResolver.ResolveString(-1973127535);
        }

        var watermarkParagraph = watermarkFrame.AddParagraph(watermarkText);
        watermarkParagraph.Format.Font.Color = new MigraDocCore.DocumentObjectModel.Color(10, 10, 10, 10);
        // The font size is given as a length: 15 mm, about 42.5 pt.
        watermarkParagraph.Format.Font.Size = Unit.FromMillimeter(15);
    }

    /// <summary>
    /// Builds a two-column table with a 74 mm text column and a 96 mm right column. Rows 1–3 hold
    /// the report heading, title and company on the left. The logo cell sits on the right, merged
    /// over those three rows. Rows 4–5 hold the author and email on the right, and a box is drawn
    /// around the whole right column.
    /// </summary>
    private void setTitleBlock(Section section, string title, string author, string email, 
        string company, string companyLogoPath)
    {
        var parentTable = section.AddTable();
        parentTable.Borders.Color = ReportStyles.MutedGray();
        parentTable.Borders.Visible = false;
        parentTable.BottomPadding = Unit.FromMillimeter(2);
        parentTable.Format.Alignment = ParagraphAlignment.Left;

        // Col 1 - Title content
        parentTable.AddColumn().Width = Unit.FromMillimeter(74);
        
        // Col 2 - Logo and contact content
        var parentTableColumn = parentTable.AddColumn();
        parentTableColumn.Width = Unit.FromMillimeter(96);
        parentTableColumn.Format.Alignment = ParagraphAlignment.Right;

        // Row 1
        var parentTableRow0 = parentTable.AddRow();
        var parentTableRow0Col0Paragraph = parentTableRow0.Cells[0].AddParagraph(StringResources.VolumeReport);
        parentTableRow0Col0Paragraph.Style = "ChapterTitle";
        parentTableRow0Col0Paragraph.Format.SpaceAfter = Unit.FromMillimeter(2);

        // Row 2
        var titleParagraph = parentTable.AddRow().Cells[0].AddParagraph(title);
        titleParagraph.Style = "PileSchematicName";
        titleParagraph.Format.SpaceAfter = Unit.FromMillimeter(0);

        // Row 3
        var companyParagraph = parentTable.AddRow().Cells[0].AddParagraph(company);
        companyParagraph.Style = "ChapterTitle";
        companyParagraph.Format.SpaceAfter = Unit.FromMillimeter(0);
        companyParagraph.Format.SpaceBefore = Unit.FromMillimeter(0);

        var rightIndent = Unit.FromMillimeter(2);
        var logoCell = parentTableRow0.Cells[1];
        logoCell.VerticalAlignment = VerticalAlignment.Center;
        // MergeDown = 2 makes the logo cell span rows 1 to 3, beside the three left-hand texts.
        logoCell.MergeDown = 2;
        logoCell.Format.SpaceAfter = 0;
        logoCell.Format.Alignment = ParagraphAlignment.Right;
        logoCell.Format.SpaceBefore = rightIndent;
        logoCell.Format.RightIndent = rightIndent;
        // A null or blank path adds no logo; the merged cell stays empty but is still inside the
        // box.
        if (!string.IsNullOrWhiteSpace(companyLogoPath))
        {
            var logoImage = logoCell.AddParagraph().AddImage(ImageSource.FromFile(companyLogoPath));
            logoImage.LockAspectRatio = true;
            logoImage.WrapFormat.Style = WrapStyle.TopBottom;
            // The bitmap is loaded only to read its pixel size and is disposed right after.
            using (var logoBitmap = _imageLoader.Load(companyLogoPath))
            {
                // wide logos are limited by width, the others by height
                if (logoBitmap.Width >= 3 * logoBitmap.Height)
                {
                    logoImage.Width = Unit.FromMillimeter(90);
                }
                else
                {
                    logoImage.Height = Unit.FromMillimeter(30);
                }
            }
        }

        // Row 4
        var authorEmailParagraph = parentTable.AddRow().Cells[1].AddParagraph(StringResources.Author + ": " + author);
        authorEmailParagraph.Format.Alignment = ParagraphAlignment.Right;
        authorEmailParagraph.Format.RightIndent = rightIndent;
        authorEmailParagraph.Style = "PileSchematicText";
        authorEmailParagraph.Format.SpaceAfter = Unit.FromMillimeter(0);
        authorEmailParagraph.Format.SpaceBefore = Unit.FromMillimeter(0);

        // In this paragraph, we also attach a hyperlink
        var companyEmailParagraph = parentTable.AddRow().Cells[1].AddParagraph(StringResources.Email + ": ");
        // The link target is "mailto:" plus the address; the visible text is the address itself,
        // coloured blue.
        var emailAddress = companyEmailParagraph.AddHyperlink("mailto:" + email, HyperlinkType.Web);
        emailAddress.AddText(email);
        emailAddress.Font.Color = Colors.Blue;
        companyEmailParagraph.Format.Alignment = ParagraphAlignment.Right;
        companyEmailParagraph.Format.RightIndent = rightIndent;
        companyEmailParagraph.Style = "PileSchematicText";
        companyEmailParagraph.Format.SpaceAfter = Unit.FromMillimeter(0);
        companyEmailParagraph.Format.SpaceBefore = Unit.FromMillimeter(0);
        // SetEdge(1, 0, 1, 5, ...) starts at column 1, row 0 and spans one column and five rows,
        // boxing the logo and both contact rows together.
        parentTable.SetEdge(1, 0, 1, 5, MigraDocCore.DocumentObjectModel.Tables.Edge.Box, BorderStyle.Single, ReportStyles.TableBorderWidth());
    }

    /// <summary>
    /// Adds the overview heading and the overview image scaled to 155 mm wide. Below it goes a
    /// three-column table with a scale bar on the left and the embedded logo on the right.
    /// edgeLengthWithUnit is the real length that the image width covers, so the bar length matches
    /// the image scale.
    /// </summary>
    private static void setOverview(Section section, string overviewImagePath, string logoPath, double edgeLengthWithUnit, 
        LengthUnit? lengthUnit)
    {
        // Overview title
        var overviewTitlePara = section.AddParagraph(StringResources.SiteOverview);
        overviewTitlePara.Style = "ChapterTitle";
        overviewTitlePara.Format.SpaceBefore = Unit.FromMillimeter(6);

        // Settings
        const double showWidthMillimeter = 155.00;
        var showWidth = Unit.FromMillimeter(showWidthMillimeter);
        var scaleHeight = Unit.FromMillimeter(3.5);
        var logoHeight = Unit.FromMillimeter(12);
        // Each padding row is (12 − 3.5) / 2 = 4.25 mm high. Padding, scale and padding add up to
        // 12 mm, which is the height of the logo that spans all three rows.
        var paddingHeight = Unit.FromPoint((logoHeight.Point - scaleHeight.Point) / 2);
        // The same 4.25 mm is reused as the left indent before the scale bar.
        var paddingWidth = paddingHeight;
        // The bar must be no wider than 35 mm; see PickNiceNumber for a worked example.
        var (graphValueIndicatorWidth, graphValueIndicatorValue) =
            PickNiceNumber(edgeLengthWithUnit, showWidth, Unit.FromMillimeter(35));

        // Overview image
        var overviewParagraph = section.AddParagraph();
        overviewParagraph.Format.Alignment = ParagraphAlignment.Center;

        var overviewImage = overviewParagraph.AddImage(ImageSource.FromFile(overviewImagePath));
        overviewImage.LockAspectRatio = true;
        overviewImage.Width = showWidth;

        // Scale and logo table
        var gridTitleTable = section.AddTable();
        gridTitleTable.Rows.Alignment = RowAlignment.Center;   
        gridTitleTable.Format.Alignment = ParagraphAlignment.Center;   

        gridTitleTable.AddColumn(paddingWidth);
        gridTitleTable.AddColumn().Width = graphValueIndicatorWidth;
        // The last column takes the rest, so the three columns add up to the 155 mm image width.
        // For example, 4.25 mm + 31 mm leaves 119.75 mm.
        gridTitleTable.AddColumn().Width = Unit.FromPoint(showWidth.Point - graphValueIndicatorWidth.Point - paddingWidth.Point);

        var firstHeaderRow = gridTitleTable.AddRow();
        firstHeaderRow.HeightRule = RowHeightRule.Exactly;
        firstHeaderRow.Height = paddingHeight;
        var scaleRow = gridTitleTable.AddRow();
        scaleRow.Height = scaleHeight;
        var lastHeader = gridTitleTable.AddRow();
        lastHeader.HeightRule = RowHeightRule.Exactly;
        lastHeader.Height = paddingHeight;

        // Logo
        var logoCell = firstHeaderRow.Cells[2];
        // The logo cell spans the padding, scale and padding rows.
        logoCell.MergeDown = 2;
        var logoParagraph = logoCell.AddParagraph();
        logoParagraph.Format.Alignment = ParagraphAlignment.Right;
        var logoImage = logoParagraph.AddImage(ImageSource.FromFile(logoPath));
        logoImage.LockAspectRatio = true;
        logoImage.Height = logoHeight;

        // Scale
        var titleCell = scaleRow.Cells[1];
        titleCell.VerticalAlignment = VerticalAlignment.Center;
        // Without a length unit only the bare number is shown; with one, a resolved format string
        // combines the number with the unit's abbreviation.
        var titleText = lengthUnit.HasValue
            ? string.Format(StringResolver.ResolveString(-1973325451), graphValueIndicatorValue, MeasurementSystemHelper.Abbreviation(lengthUnit.Value))
            : graphValueIndicatorValue.ToString();
        var titleParagraph = titleCell.AddParagraph(titleText);
        titleParagraph.Format.Alignment = ParagraphAlignment.Center;
        titleParagraph.Format.Font.Color = ReportStyles.BlackColor();
       
        var borderColor = ReportStyles.DarkGrayColor();
        // Left, right and bottom borders with no top border draw the scale bar as a bracket whose
        // width is the bar length.
        titleCell.Borders.Left.Color = borderColor;
        titleCell.Borders.Right.Color = borderColor;
        titleCell.Borders.Bottom.Color = borderColor;
        titleCell.Borders.Left.Width = ReportStyles.BorderWidth();
        titleCell.Borders.Right.Width = ReportStyles.BorderWidth();
        titleCell.Borders.Bottom.Width = ReportStyles.ThickLineWidth();
        titleCell.Borders.Top.Visible = false;
    }

    /// <summary>
    /// Builds the material table: piles are grouped by subtitle, and their amounts are summed into
    /// one row per material.
    /// </summary>
    private static void setMergingPage(Section section, IReadOnlyList<ShapeLabel> itemBillArray, IDictionary<Color, string> colorToPathTable, 
        UnitSet? unitSet, string currency)
    {
        // we need to combine items that has the same material
        var unique = new Dictionary<string, Tuple<Color, double, double?, double?, double?, double?>>();
        foreach(var itemBill in itemBillArray)
        {
            // add if the item is not a duplicate
            if(!unique.ContainsKey(itemBill.GetSubtitle()))
            {
                // The first pile with a given subtitle creates its entry as is.
                unique.Add(itemBill.GetSubtitle(), new Tuple<Color, double, double?, double?, double?, double?>(
                    itemBill.Color, 
                    itemBill.GetVolume(), 
                    itemBill.GetDensity(), 
                    itemBill.GetMass(), 
                    itemBill.GetUnitPrice(),
                    itemBill.GetTotalPrice()));
                continue;
            }

            // update our content if there is a match
            // In this block, entity must not be null for sure
            var entity = unique[itemBill.GetSubtitle()];
            // Later piles replace the entry with summed volume, mass and total price, while
            // colour, density and unit price come from the latest pile. Adding nullables gives
            // null if either side is null. For example, "Sand" piles of 10 and 5 m³ with masses 15
            // and null give volume 15 and mass null.
            unique[itemBill.GetSubtitle()] = new Tuple<Color, double, double?, double?, double?, double?>(
                itemBill.Color,
                itemBill.GetVolume() + entity.Item2,
                itemBill.GetDensity(),
                itemBill.GetMass() + entity.Item4,
                itemBill.GetUnitPrice(), 
                itemBill.GetTotalPrice() + entity.Item6);
            continue;
        }

        // The density and tonnage columns are shown when any merged mass (Item4) has a value; the
        // value columns are shown when any merged total price has a value.
        bool anyDensity = unique.Any(x => x.Value.Item4.HasValue);
        bool anyValue = unique.Any(x => x.Value.Item6.HasValue);
        // With the density and tonnage columns at 3 and 4, the two value columns start at 5;
        // without them they take 3 and 4.
        var valueIndex = anyDensity ? 5 : 3;

        // Rows are ordered by material name with VersionStringComparer, not by the pile order.
        var orderedUnique = unique
            .OrderBy(x => x.Key, VersionStringComparer.GetInstance())
            .ToList();

        // With more than 10 materials the table starts on a new page; otherwise it follows the
        // overview.
        if (orderedUnique.Count > 10)
        {
            section.AddPageBreak();
        }

        section.AddParagraph(StringResources.MaterialTable).Style = "ChapterTitle";
        var mergingTable = section.AddTable();
        mergingTable.Rows.VerticalAlignment = VerticalAlignment.Center;
        mergingTable.Rows.Alignment = RowAlignment.Left;
        mergingTable.KeepTogether = true;
        // The name column grows by 50 mm for each missing pair of 25 mm columns, so the table is
        // 12 + 30 + 25 + 100 = 167 mm wide in every case. With neither pair, for example, the name
        // column is 130 mm.
        var nameWidth = 30.0;
        if (!anyDensity) nameWidth += 50;
        if (!anyValue) nameWidth += 50;

        mergingTable.AddColumn(Unit.FromMillimeter(12));
        mergingTable.AddColumn(Unit.FromMillimeter(nameWidth));

        mergingTable.AddColumn(Unit.FromMillimeter(25));
        if(anyDensity)
        {
            mergingTable.AddColumn(Unit.FromMillimeter(25));
            mergingTable.AddColumn(Unit.FromMillimeter(25));
        }
        if(anyValue)
        {
            mergingTable.AddColumn(Unit.FromMillimeter(25));
            mergingTable.AddColumn(Unit.FromMillimeter(25));
        }

        // Table header
        var headerRow = mergingTable.AddRow();
        headerRow.Borders.Bottom.Color = ReportStyles.HeaderGray();
        headerRow.Borders.Bottom.Width = ReportStyles.ThickRuleWidth();
        // HeadingFormat repeats this row at the top of each page the table runs onto.
        headerRow.HeadingFormat = true;
        headerRow.Style = "DataBaseField";
        headerRow.Cells[0].AddParagraph(StringResources.Material);
        // The Material heading spans both the indicator column and the name column.
        headerRow.Cells[0].MergeRight = 1;

        var volumeHeader = unitSet.HasValue 
            ? StringResources.Volume + ", " + MeasurementSystemHelper.Abbreviation(unitSet.Value.VolumeUnit) + StringResolver.ResolveString(-1973322067)
            : StringResources.Volume;

        headerRow.Cells[2].AddParagraph(volumeHeader).Format.Alignment = ParagraphAlignment.Right;

        if (anyDensity)
        {
            var densityHeader = unitSet.HasValue
                ? StringResources.Density + ", " + MeasurementSystemHelper.Abbreviation(unitSet.Value.DensityUnit) + StringResolver.ResolveString(-1973322067)
                : StringResources.Density;

            headerRow.Cells[3].AddParagraph(densityHeader).Format.Alignment = ParagraphAlignment.Right;

            var tonnageHeader = unitSet.HasValue
                ? StringResources.Tonnage + ", " + MeasurementSystemHelper.Abbreviation(unitSet.Value.MassUnit) + StringResolver.ResolveString(-1973322067)
                : StringResources.Tonnage;

            headerRow.Cells[4].AddParagraph(tonnageHeader).Format.Alignment = ParagraphAlignment.Right;
        }
        if(anyValue)
        {
            var valuePerTonHeader = unitSet.HasValue ?
                StringResources.ValuePerTon + ", " + currency + "/" + MeasurementSystemHelper.Abbreviation(unitSet.Value.MassUnit) + StringResolver.ResolveString(-1973322067) :
                StringResources.ValuePerTon + ", " + currency + StringResolver.ResolveString(-1973127555);
            headerRow.Cells[valueIndex].AddParagraph(valuePerTonHeader).Format.Alignment = ParagraphAlignment.Right;
            headerRow.Cells[valueIndex + 1].AddParagraph(StringResources.Value + ", " + currency + StringResolver.ResolveString(-1973322067)).Format.Alignment = ParagraphAlignment.Right;
        }
        foreach (var nameValuePair in orderedUnique)
        {
            var row = mergingTable.AddRow();
            row.Borders.Bottom.Color = ReportStyles.FooterGray();
            row.Borders.Bottom.Width = ReportStyles.ThinLineWidth();

            // Material
            var colorCell = row.Cells[0];
            colorCell.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            colorCell.Format.Alignment = ParagraphAlignment.Center;
            
            var indicatorParagraph = colorCell.AddParagraph();
            indicatorParagraph.Format.SpaceAfter = 0;
            indicatorParagraph.Format.SpaceBefore = Unit.FromMillimeter(1);
            
            // The table holds every pile colour because it was built from the same piles; the key
            // here is the colour of the last pile merged under this name.
            var indicatorImage = indicatorParagraph.AddImage(ImageSource.FromFile(colorToPathTable[nameValuePair.Value.Item1]));
            indicatorImage.Height = Unit.FromMillimeter(3);
            indicatorImage.LockAspectRatio = true;
            row.Cells[1].AddParagraph().AddText(nameValuePair.Key);
            
            // Volume
            row.Cells[2].AddParagraph(nameValuePair.Value.Item2.ToString("F2")).Format.Alignment = ParagraphAlignment.Right;
            if(anyDensity)
            {
                // Missing values are shown as a resolved placeholder string. Density and unit
                // price use a resolved format string, while volume, mass and value use F2.
                row.Cells[3].AddParagraph(nameValuePair.Value.Item3?.ToString(StringResolver.ResolveString(-1973035297)) ?? StringResolver.ResolveString(-1973303491)).Format.Alignment = ParagraphAlignment.Right;
                row.Cells[4].AddParagraph(nameValuePair.Value.Item4?.ToString("F2") ?? StringResolver.ResolveString(-1973303491)).Format.Alignment = ParagraphAlignment.Right;
            }
            if(anyValue)
            {
                // Value / per ton
                row.Cells[valueIndex].AddParagraph(nameValuePair.Value.Item5?.ToString(StringResolver.ResolveString(-1973035297)) ?? StringResolver.ResolveString(-1973303491)).Format.Alignment = ParagraphAlignment.Right;
                var value = GetPriceString(nameValuePair.Value.Item6);
                row.Cells[valueIndex + 1].AddParagraph(value).Format.Alignment = ParagraphAlignment.Right;
            }
        }
    }

    /// <summary>
    /// Builds the pile table, with one row per pile in the sorted order: name, colour indicator,
    /// material, volume and the optional tonnage and value.
    /// </summary>
    private static void setPileDetailsPage(Section section, IReadOnlyList<ShapeLabel> itemBillArray, 
        IDictionary<Color, string> colorToPathTable, UnitSet? unitSet, string currency)
    {
        section.AddParagraph(StringResources.PileTable).Style = "ChapterTitle";
        var pileTable = section.AddTable();
        pileTable.Rows.VerticalAlignment = VerticalAlignment.Center;
        pileTable.Rows.Alignment = RowAlignment.Left;
        pileTable.KeepTogether = true;
        // Here the optional columns depend on per-pile tonnage (GetMass) and value (GetTotalPrice), not
        // on the merged totals.
        var anyDensity = itemBillArray.Any(entity => entity.GetMass().HasValue);
        var anyValue = itemBillArray.Any(entity => entity.GetTotalPrice().HasValue);
        // Tonnage takes column 4 when present, pushing value to column 5; otherwise value takes
        // column 4.
        var valueColumn = anyDensity ? 5 : 4;
        // The name column is 55 mm plus 25 mm for each missing optional column, so the total stays
        // 25 + 12 + 55 + 25 + 25 + 25 = 167 mm.
        var nameWidth = 55.0;
        if (!anyDensity) nameWidth += 25;
        if (!anyValue) nameWidth += 25;
        pileTable.AddColumn(Unit.FromMillimeter(25));
        pileTable.AddColumn(Unit.FromMillimeter(12));
        pileTable.AddColumn(Unit.FromMillimeter(nameWidth));

        pileTable.AddColumn(Unit.FromMillimeter(25));
        if (anyDensity)
        {
            pileTable.AddColumn(Unit.FromMillimeter(25));
        }
        if(anyValue)
        {
            pileTable.AddColumn(Unit.FromMillimeter(25));
        }

        // Table header: Name | Material | Volume
        var headerRow = pileTable.AddRow();
        headerRow.Borders.Bottom.Color = ReportStyles.HeaderGray();
        headerRow.Borders.Bottom.Width = ReportStyles.ThickRuleWidth();
        headerRow.HeadingFormat = true;
        headerRow.Style = "DataBaseField";
        headerRow.Cells[0].AddParagraph(StringResources.Name);
        // The Material heading spans the indicator column and the material name column.
        headerRow.Cells[1].MergeRight = 1;
        headerRow.Cells[1].AddParagraph(StringResources.Material);

        var volumeHeader = unitSet.HasValue 
            ? StringResources.Volume + ", " + MeasurementSystemHelper.Abbreviation(unitSet.Value.VolumeUnit) + StringResolver.ResolveString(-1973322067)
            : StringResources.Volume;
        headerRow.Cells[3].AddParagraph(volumeHeader).Format.Alignment = ParagraphAlignment.Right;
        if(anyDensity)
        {
            var tonnageHeader = unitSet.HasValue
                ? StringResources.Tonnage + ", " + MeasurementSystemHelper.Abbreviation(unitSet.Value.MassUnit) + StringResolver.ResolveString(-1973322067)
                : StringResources.Tonnage;
            headerRow.Cells[4].AddParagraph(tonnageHeader).Format.Alignment = ParagraphAlignment.Right;
        }
        if(anyValue)
        {
            var valueHeader = StringResources.Value + ", " + currency + StringResolver.ResolveString(-1973322067);
            headerRow.Cells[valueColumn].AddParagraph(valueHeader).Format.Alignment = ParagraphAlignment.Right;
        }

        foreach (var itemBill in itemBillArray)
        {
            var row = pileTable.AddRow();
            row.Borders.Bottom.Color = ReportStyles.FooterGray();
            row.Borders.Bottom.Width = ReportStyles.ThinLineWidth();
            row.Cells[0].AddParagraph(itemBill.GetTitle());
            var colorCell = row.Cells[1];
            colorCell.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            colorCell.Format.Alignment = ParagraphAlignment.Center;
            var indicatorParagraph = colorCell.AddParagraph();
            indicatorParagraph.Format.SpaceAfter = 0;
            indicatorParagraph.Format.SpaceBefore = Unit.FromMillimeter(1);
            // This is the indicator file generated for this pile's colour in
            // CreateColorToPathTable.
            var indicatorImage = indicatorParagraph.AddImage(ImageSource.FromFile(colorToPathTable[itemBill.Color]));
            indicatorImage.Height = Unit.FromMillimeter(3);
            indicatorImage.LockAspectRatio = true;
            row.Cells[2].AddParagraph(itemBill.GetSubtitle());
            row.Cells[3].AddParagraph(itemBill.GetVolume().ToString("F2")).Format.Alignment = ParagraphAlignment.Right;
            if(anyDensity)
            {
                var tonnageString = itemBill.GetMass()?.ToString("F2") ?? StringResolver.ResolveString(-1973303491);
                row.Cells[4].AddParagraph(tonnageString).Format.Alignment = ParagraphAlignment.Right;
            }
            if(anyValue)
            {
                row.Cells[valueColumn].AddParagraph(GetPriceString(itemBill.GetTotalPrice())).Format.Alignment = ParagraphAlignment.Right;
            }
        }
    }

    /// <summary>
    /// Adds one detail sheet per pile that has an image. The image and its scale bar sit on the
    /// left, and label/value rows sit on the right. Which optional rows appear is decided per pile,
    /// not across all piles as in the tables.
    /// </summary>
    private static void setPileCheckListPage(Section section, IReadOnlyList<ShapeLabel> itemBillArray, 
        UnitSet? unitSet, string currency)
    {
        section.AddParagraph(StringResources.PileDetails).Style = "ChapterTitle";
        for (var index = 0; index < itemBillArray.Count; index++)
        {
            var itemBill = itemBillArray[index];
            // GetImagePath is the path of the pile image. Piles without one get no detail
            // sheet.
            if (string.IsNullOrEmpty(itemBill.GetImagePath()))
            {
                continue;
            }

            var anyWeight = itemBill.GetMass().HasValue;
            var anyDensity = itemBill.GetDensity().HasValue;
            var anyValue = itemBill.GetTotalPrice().HasValue;
            var anyPrice = itemBill.GetUnitPrice().HasValue;

            var objectImageWidth = Unit.FromMillimeter(65);
            // GetImageEdge must have a value here. It is the real length that the 65 mm wide pile
            // image covers, and it is used to size the scale bar.
            var (graphValueIndicatorWidth, graphValueIndicatorValue) = 
                PickNiceNumber(itemBill.GetImageEdge().Value, objectImageWidth, Unit.FromMillimeter(25));

            var parentTable = section.AddTable();
            parentTable.Borders.Color = ReportStyles.MutedGray();
            parentTable.Borders.Visible = false;

            // Image block: padding, scale width and the rest of the image width
            parentTable.AddColumn().Width = Unit.FromMillimeter(2.5);
            parentTable.AddColumn().Width = graphValueIndicatorWidth;
            // Columns 1 and 2 together are always 80 mm wide. The full table is 2.5 + 80 + 2.5 +
            // 40 + 40 + 2.5 = 167.5 mm.
            parentTable.AddColumn().Width = Unit.FromPoint(Unit.FromMillimeter(80).Point - graphValueIndicatorWidth.Point);
            var paddingWidth = Unit.FromMillimeter(2.5);
            parentTable.AddColumn().Width = paddingWidth;

            // Description content: label and value
            var labelColumn = parentTable.AddColumn();
            labelColumn.Format.Alignment = ParagraphAlignment.Right;
            labelColumn.Width = Unit.FromMillimeter(40);
            const int labelIndex = 4;
            parentTable.AddColumn().Width = Unit.FromMillimeter(40);
            const int valueIndex = 5;
            parentTable.AddColumn().Width = paddingWidth;

            var titleRow = parentTable.AddRow();
            titleRow.Height = Unit.FromMillimeter(8);
            // The base of 6 covers the five rows every sheet has (Reference, Material, Volume,
            // Area, Height) plus the empty row added after them; each optional row adds one.
            // MergeDown counts the rows below the title row, so the image spans from the title row
            // down to that empty row, leaving the padding and scale rows below it.
            var imageRowSpan = 6;
            if (anyDensity)
            {
                imageRowSpan++;
            }
            if (anyWeight)
            {
                imageRowSpan++;
            }
            if (anyPrice)
            {
                imageRowSpan++;
            }
            if (anyValue)
            {
                imageRowSpan++;
            }

            var imageCell = titleRow.Cells[0];
            imageCell.MergeDown = imageRowSpan;
            // MergeRight = 2 spans the padding, bar and remainder columns, 82.5 mm in total, for a
            // 65 mm image.
            imageCell.MergeRight = 2;
            var objectImage = imageCell.AddParagraph().AddImage(ImageSource.FromFile(itemBill.GetImagePath()));
            objectImage.LockAspectRatio = true;
            objectImage.Width = objectImageWidth;

            var pileNameCell = titleRow.Cells[labelIndex];
            // The pile name spans the label and value columns.
            pileNameCell.MergeRight = 1;
            pileNameCell.Format.Alignment = ParagraphAlignment.Center;
            pileNameCell.VerticalAlignment = VerticalAlignment.Center;
            pileNameCell.AddParagraph(itemBill.GetTitle());
            pileNameCell.Borders.Bottom.Color = ReportStyles.HeaderGray();
            pileNameCell.Borders.Bottom.Width = ReportStyles.ThickRuleWidth();

            AddDetailRow(parentTable, labelIndex, valueIndex, StringResources.Reference, itemBill.GetReferenceName());
            AddDetailRow(parentTable, labelIndex, valueIndex, StringResources.Material, itemBill.GetSubtitle());

            // With a unit set, UnitSet.PrintVolume formats the volume; otherwise a resolved format
            // string is used.
            var volumeText = unitSet.HasValue
                ? unitSet.Value.PrintVolume(itemBill.GetVolume())
                : itemBill.GetVolume().ToString(StringResolver.ResolveString(-1973035297));
            AddDetailRow(parentTable, labelIndex, valueIndex, StringResources.Volume, volumeText);

            if (anyDensity)
            {
                // The anyDensity guard ensures GetDensity().Value exists; the mass, unit price and
                // value blocks below rely on their own flags the same way.
                var densityText = unitSet.HasValue
                    ? itemBill.GetDensity().Value.ToString(unitSet.Value.NumberFormat) + StringResolver.ResolveString(-1973307195) + MeasurementSystemHelper.Abbreviation(unitSet.Value.DensityUnit)
                    : itemBill.GetDensity().Value.ToString(StringResolver.ResolveString(-1973035297));
                AddDetailRow(parentTable, labelIndex, valueIndex, StringResources.Density, densityText);
            }

            if (anyWeight)
            {
                var tonnageText = unitSet.HasValue
                    ? itemBill.GetMass().Value.ToString(unitSet.Value.NumberFormat) + StringResolver.ResolveString(-1973307195) + MeasurementSystemHelper.Abbreviation(unitSet.Value.MassUnit)
                    : itemBill.GetMass().Value.ToString(StringResolver.ResolveString(-1973035297));
                AddDetailRow(parentTable, labelIndex, valueIndex, StringResources.Tonnage, tonnageText);
            }

            if (anyPrice)
            {
                var valuePerTonText = unitSet.HasValue
                    ? itemBill.GetUnitPrice().Value.ToString(unitSet.Value.NumberFormat) + StringResolver.ResolveString(-1973307195) + currency + "/" + MeasurementSystemHelper.Abbreviation(unitSet.Value.MassUnit)
                    : itemBill.GetUnitPrice().Value.ToString(StringResolver.ResolveString(-1973035297));
                AddDetailRow(parentTable, labelIndex, valueIndex, StringResources.ValuePerTon, valuePerTonText);
            }

            if (anyValue)
            {
                var valueText = GetPriceString(itemBill.GetTotalPrice()) + StringResolver.ResolveString(-1973307195) + currency;
                AddDetailRow(parentTable, labelIndex, valueIndex, StringResources.Value, valueText);
            }

            var areaText = unitSet.HasValue
                ? unitSet.Value.PrintArea(itemBill.GetArea())
                : itemBill.GetArea().ToString(StringResolver.ResolveString(-1973035297));
            AddDetailRow(parentTable, labelIndex, valueIndex, ItemDisplayInfoResources.Area2DHeader, areaText);
            AddDetailRow(parentTable, labelIndex, valueIndex, ItemDisplayInfoResources.HeightHeader, FormatLength(itemBill.Height, unitSet));

            // This empty row is the last one the image covers. A fixed 1.5 mm padding row follows,
            // then the scale row, whose column 1 cell has exactly the bar width.
            parentTable.AddRow();
            var paddingRow = parentTable.AddRow();
            paddingRow.HeightRule = RowHeightRule.Exactly;
            paddingRow.Height = Unit.FromMillimeter(1.5);
            var referenceValueCell = parentTable.AddRow().Cells[1];
            referenceValueCell.VerticalAlignment = VerticalAlignment.Center;

            // Graph indicator for length
            var graphValueIndicatorText = unitSet.HasValue
                ? string.Format(StringResolver.ResolveString(-1973325451), graphValueIndicatorValue, MeasurementSystemHelper.Abbreviation(unitSet.Value.LengthUnit))
                : graphValueIndicatorValue.ToString();
            var graphValueIndicatorParagraph = referenceValueCell.AddParagraph(graphValueIndicatorText);
            graphValueIndicatorParagraph.Format.Alignment = ParagraphAlignment.Center;
            graphValueIndicatorParagraph.Format.Font.Color = ReportStyles.BlackColor();

            // The graph value indicator is consist of 2 vertical lines and one horizontal line, by convention,
            // we will use left and right borders as the two vertical lines, and the bottom as the horizontal lines
            var colors = ReportStyles.DarkGrayColor();
            referenceValueCell.Borders.Left.Color = colors;
            referenceValueCell.Borders.Right.Color = colors;
            referenceValueCell.Borders.Bottom.Color = colors;
            referenceValueCell.Borders.Left.Width = ReportStyles.BorderWidth();
            referenceValueCell.Borders.Right.Width = ReportStyles.BorderWidth();
            referenceValueCell.Borders.Bottom.Width = ReportStyles.ThickLineWidth();
            referenceValueCell.Borders.Top.Visible = false;

            // Boxes columns 3 to 6 over rows 0 to imageRowSpan, the same rows as the image. For
            // example, a pile with density and mass has imageRowSpan 8, giving a 9-row box.
            parentTable.SetEdge(3, 0, 4, imageRowSpan + 1, MigraDocCore.DocumentObjectModel.Tables.Edge.Box, BorderStyle.Single, ReportStyles.TableBorderWidth());

            // We create a new paragraph to prettify the spaces between these different detail dialogs
            // However, we don't need this on the very last pile object
            var isLastIndex = (index == itemBillArray.Count - 1);
            // A spacer paragraph follows each sheet except at indexes 2, 5, 8, … and the last
            // pile. The index counts skipped piles without images too, so with 5 piles all having
            // images, spacers follow indexes 0, 1 and 3.
            if ((index + 1) % 3 != 0 && !isLastIndex)
            {
                var paragraph = section.AddParagraph();
                paragraph.Format.SpaceBefore = 0;
                paragraph.Format.SpaceAfter = Unit.FromMillimeter(1);
            }
        }
    }

    /// <summary>
    /// Adds one label/value row: the label gets a thin right border that acts as a divider. Other
    /// cells stay empty or are covered by the merged image cell.
    /// </summary>
    private static void AddDetailRow(Table table, int labelIndex, int valueIndex, string label, string value)
    {
        var row = table.AddRow();
        var labelCell = row.Cells[labelIndex];
        labelCell.AddParagraph(label);
        labelCell.Borders.Right.Color = ReportStyles.FooterGray();
        labelCell.Borders.Right.Width = ReportStyles.ThinLineWidth();
        row.Cells[valueIndex].AddParagraph(value);
    }

    /// <summary>
    /// Formats with F2 in the current culture, so 1234.5 becomes "1234.50"; null becomes the same
    /// resolved placeholder the tables use.
    /// </summary>
    private static string GetPriceString(double? price)
    {
        return price?.ToString("F2") ?? StringResolver.ResolveString(-1973303491);
    }

    /// <summary>
    /// With a unit set, its PrintLength is used; otherwise the value goes through the resolved
    /// number format.
    /// </summary>
    private static string FormatLength(double length, UnitSet? unitSet)
    {
        if (!unitSet.HasValue)
        {
            return length.ToString(StringResolver.ResolveString(-1973035297));
        }
        return unitSet.Value.PrintLength(length);
    }
    
    /// <summary>
    /// Copies the input into a new list, so the caller's sequence is not reordered. Null entries
    /// sort before all others; other items are compared by title with VersionStringComparer.
    /// List.Sort is not stable, so items with equal titles may come out in any order.
    /// </summary>
    private static IReadOnlyList<ShapeLabel> SortPile(IEnumerable<ShapeLabel> itemBillArray)
    {
        var list = itemBillArray.ToList();
        list.Sort((x, y) =>
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (y == null)
                {
                    return 1;
                }
                else
                {
                    return VersionStringComparer.GetInstance().Compare(x.GetTitle(), y.GetTitle());
                }
            }
        });
        return list;
    }

    /// <summary>
    /// Returns a bar width and a round value (5, 2 or 1 times a power of ten) whose bar fits in
    /// maxWidth. For example, value 100, width 155 mm and max 35 mm give 1.55 mm per unit and
    /// floor(35 / 1.55) = 22, so the magnitude is 10. Trying 50 gives 77.5 mm, too wide; 20 gives
    /// 31 mm, so the result is (31 mm, 20).
    /// </summary>
    private static Tuple<Unit, int> PickNiceNumber(double value, Unit width, Unit maxWidth)
    {
        var millimeterPerValue = width.Millimeter / value;
        // floor(maxWidth / mmPerValue) is the largest whole count of value units that fits; the
        // exponent is its power of ten.
        var exponent = Math.Floor(Math.Log10(Math.Floor(maxWidth.Millimeter / millimeterPerValue)));
        var magnitude = (int)Math.Pow(10, exponent);

        // try 5, 2 and 1 times the magnitude until the indicator fits
        var niceValue = magnitude * 5;
        var niceWidth = Unit.FromMillimeter(millimeterPerValue * niceValue);
        if (niceWidth.Point > maxWidth.Point)
        {
            niceValue = magnitude * 2;
            niceWidth = Unit.FromMillimeter(millimeterPerValue * niceValue);
            if (niceWidth.Point > maxWidth.Point)
            {
                niceValue = magnitude;
                niceWidth = Unit.FromMillimeter(millimeterPerValue * niceValue);
            }
        }
        return new Tuple<Unit, int>(niceWidth, niceValue);
    }
    
    /// <summary>
    /// Loads an embedded PNG through the image loader, saves it under a unique file path in the
    /// given directory and returns that path for the caller to delete later.
    /// </summary>
    private string GetLogoPath(string directory, string resourceName)
    {
        using (var imageStream = ResourceFacade.ReadEmbeddedResourceAsStream(resourceName))
        {
            var image = _imageLoader.Load(imageStream);
            var logoPath = FileUtilities.GetUniqueFilePath(directory, Array.Empty<string>());
            image.Save(logoPath);
            return logoPath;
        }
    }
    
    /// <summary>
    /// Recolours the embedded template: every output pixel is the given colour carrying the
    /// template pixel's alpha, so the template's shape is kept with a single fill colour. The
    /// result is saved to a unique path based on the path argument.
    /// </summary>
    private string GetColoredMaterialPath(string path, Color color)
    {
        using (var imageStream = ResourceFacade.ReadEmbeddedResourceAsStream("Document.Resources.png"))
        {
            var indicatorImage = _imageLoader.Load(imageStream);
            // The matrix is indexed [row, column], while GetPixel takes (column, row).
            var colorMatrix = new Color[indicatorImage.Height, indicatorImage.Width];
            
            for (var index = 0; index < indicatorImage.Width; ++index)
            {
                for (var row = 0; row < indicatorImage.Height; ++row)
                {
                    var originalColor = indicatorImage.GetPixel(index, row);
                    colorMatrix[row, index] = color.ToTransparent(originalColor.Alpha);
                }
            }

            var resultImage = _imageLoader.Load(colorMatrix);
            var coloredFilePath = FileUtilities.GetUniqueFilePath(path, Array.Empty<string>());
            
            resultImage.Save(coloredFilePath);

            return coloredFilePath;
        }
    }
    
    /// <summary>
    /// Creates one indicator file per distinct colour, using Color equality to skip repeats, and
    /// maps each colour to its file for lookup by both tables.
    /// </summary>
    private IDictionary<Color, string> CreateColorToPathTable(IReadOnlyList<ShapeLabel> _itemBillArray, string directory)
    {
        IDictionary<Color, string> colorToPathTable = new Dictionary<Color, string>();
        
        foreach (var itemBill in _itemBillArray)
        {
            if (colorToPathTable.ContainsKey(itemBill.Color))
            {
                continue;
            }

            // Creates a material that is tied to the current object
            var path = Path.Combine(directory, "Image.png");
            path = GetColoredMaterialPath(path, itemBill.Color);

            // This key value pair will allow the image to be easily fetched later
            colorToPathTable.Add(itemBill.Color, path);
        }
        return colorToPathTable;
    }
}
