/*
 * Holds two static tables that map each DrawingSettingKey and SecondarySetting value to a string
 * label. Some labels come from nameof of the key itself; the rest come from StringResolver when
 * the type is initialized. Two generic checks take such a table and are compiled in only where
 * callers define DEBUG. One checks that every label equals its key's ToString(); the other checks
 * that every enum value appears as a key. Both gather all failures first and throw a single
 * Exception that lists them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveTo.Core.Common.Toolkit.Enum;

/// <summary>
/// Both tables are built once, in the order listed, the first time the class is touched.
/// </summary>
internal static class SettingLabels
{
    /// <summary>
    /// The collection initializer calls Add for each pair, so a repeated key would throw
    /// ArgumentException during type initialization. Any later use of the class would then fail
    /// with TypeInitializationException. Entries written with nameof hold exactly the member name
    /// and so satisfy EnsureLabelsMatchKeys. The other entries hold whatever
    /// StringResolver.ResolveString returns for their number. The readonly modifier fixes only the
    /// field reference; the dictionary contents can still be changed.
    /// </summary>
    public static readonly Dictionary<DrawingSettingKey, string> PrimaryLabels = new Dictionary<DrawingSettingKey, string>
    {
        { DrawingSettingKey.Bwx, StringResolver.ResolveString(-1973058770) },
        { DrawingSettingKey.Cta, StringResolver.ResolveString(-1973058362) },
        { DrawingSettingKey.Nau, StringResolver.ResolveString(-1973058325) },
        { DrawingSettingKey.Adr, StringResolver.ResolveString(-1973058411) },
        { DrawingSettingKey.Eym, StringResolver.ResolveString(-1973058377) },
        { DrawingSettingKey.Esr, StringResolver.ResolveString(-1973058495) },
        { DrawingSettingKey.Fei, StringResolver.ResolveString(-1973058456) },
        { DrawingSettingKey.Fwq, StringResolver.ResolveString(-1973058544) },
        { DrawingSettingKey.Fxk, StringResolver.ResolveString(-1973058512) },
        { DrawingSettingKey.Atv, StringResolver.ResolveString(-1973058101) },
        { DrawingSettingKey.Caf, StringResolver.ResolveString(-1973058078) },
        { DrawingSettingKey.Nbn, StringResolver.ResolveString(-1973058052) },
        { DrawingSettingKey.Kqq, StringResolver.ResolveString(-1973058156) },
        { DrawingSettingKey.Kqw, StringResolver.ResolveString(-1973058141) },
        { DrawingSettingKey.Kql, StringResolver.ResolveString(-1973058118) },
        { DrawingSettingKey.Ejt, StringResolver.ResolveString(-1973058219) },
        { DrawingSettingKey.Egd, StringResolver.ResolveString(-1973058194) },
        { DrawingSettingKey.Inw, StringResolver.ResolveString(-1973058300) },
        { DrawingSettingKey.Luz, StringResolver.ResolveString(-1973058284) },
        { DrawingSettingKey.Mmh, StringResolver.ResolveString(-1973058265) },
        { DrawingSettingKey.Ayw, StringResolver.ResolveString(-1973057849) },
        { DrawingSettingKey.Cen, StringResolver.ResolveString(-1973057830) },
        { DrawingSettingKey.Nhc, StringResolver.ResolveString(-1973057807) },
        { DrawingSettingKey.Advlx, StringResolver.ResolveString(-1973057900) },
        { DrawingSettingKey.Advpbs, StringResolver.ResolveString(-1973057878) },
        { DrawingSettingKey.MsgCount, StringResolver.ResolveString(-1973057970) },
        { DrawingSettingKey.SinkerAge, StringResolver.ResolveString(-1973057945) },
        { DrawingSettingKey.Amf, StringResolver.ResolveString(-1973058042) },
        { DrawingSettingKey.Cqw, StringResolver.ResolveString(-1973058022) },
        { DrawingSettingKey.Eab, StringResolver.ResolveString(-1973057985) },
        { DrawingSettingKey.Amd, StringResolver.ResolveString(-1973057579) },
        { DrawingSettingKey.Cmz, StringResolver.ResolveString(-1973057559) },
        { DrawingSettingKey.Cna, StringResolver.ResolveString(-1973057654) },
        { DrawingSettingKey.PointSymbolColor, nameof(DrawingSettingKey.PointSymbolColor) },
        { DrawingSettingKey.PointSymbolShape, nameof(DrawingSettingKey.PointSymbolShape) },
        { DrawingSettingKey.PointSymbolSize, nameof(DrawingSettingKey.PointSymbolSize) },
        { DrawingSettingKey.PolylineColor, nameof(DrawingSettingKey.PolylineColor) },
        { DrawingSettingKey.PolylineThickness, nameof(DrawingSettingKey.PolylineThickness) },
        { DrawingSettingKey.TemporaryVertexColor, nameof(DrawingSettingKey.TemporaryVertexColor) },
        { DrawingSettingKey.TemporaryLineSegmentColor, nameof(DrawingSettingKey.TemporaryLineSegmentColor) },
        { DrawingSettingKey.TinLineColor, nameof(DrawingSettingKey.TinLineColor) },
        { DrawingSettingKey.ContourLineColor, nameof(DrawingSettingKey.ContourLineColor) },
        { DrawingSettingKey.TinLineThickness, nameof(DrawingSettingKey.TinLineThickness) },
        { DrawingSettingKey.ShowSurfaceTin, nameof(DrawingSettingKey.ShowSurfaceTin) },
        { DrawingSettingKey.ShowSurfaceContours, nameof(DrawingSettingKey.ShowSurfaceContours) },
        { DrawingSettingKey.TextColor, nameof(DrawingSettingKey.TextColor) },
        { DrawingSettingKey.TextSize, nameof(DrawingSettingKey.TextSize) },
        { DrawingSettingKey.MeasurementLineColor, nameof(DrawingSettingKey.MeasurementLineColor) },
        { DrawingSettingKey.MeasurementTextColor, nameof(DrawingSettingKey.MeasurementTextColor) },
        { DrawingSettingKey.MeasurementTextSize, nameof(DrawingSettingKey.MeasurementTextSize) },
        { DrawingSettingKey.MeasurementSlopeStyle, nameof(DrawingSettingKey.MeasurementSlopeStyle) },
        { DrawingSettingKey.LocalProjectDirectory, nameof(DrawingSettingKey.LocalProjectDirectory) },
        { DrawingSettingKey.SecondaryLocalProjectDirectory, nameof(DrawingSettingKey.SecondaryLocalProjectDirectory) },
        { DrawingSettingKey.LocalSharedFolder, nameof(DrawingSettingKey.LocalSharedFolder) },
        { DrawingSettingKey.SecondaryLocalSharedFolder, nameof(DrawingSettingKey.SecondaryLocalSharedFolder) },
        { DrawingSettingKey.ExportFolderPath, nameof(DrawingSettingKey.ExportFolderPath) },
        { DrawingSettingKey.ImportFolderPath, nameof(DrawingSettingKey.ImportFolderPath) },
        { DrawingSettingKey.ReportFolderPath, nameof(DrawingSettingKey.ReportFolderPath) },
        { DrawingSettingKey.SurveyExportFormat, nameof(DrawingSettingKey.SurveyExportFormat) },
        { DrawingSettingKey.TerrainImageExportFormat, nameof(DrawingSettingKey.TerrainImageExportFormat) },
        { DrawingSettingKey.StockpileExportFormat, nameof(DrawingSettingKey.StockpileExportFormat) },
        { DrawingSettingKey.CutFillMapExportFormat, nameof(DrawingSettingKey.CutFillMapExportFormat) },
        { DrawingSettingKey.ProfileExportFormat, nameof(DrawingSettingKey.ProfileExportFormat) },
        { DrawingSettingKey.RecentProjectsDorveTo, nameof(DrawingSettingKey.RecentProjectsDorveTo) },
        { DrawingSettingKey.RecentProjectsTerrainCreator, nameof(DrawingSettingKey.RecentProjectsTerrainCreator) },
        { DrawingSettingKey.GraphicsSetting, nameof(DrawingSettingKey.GraphicsSetting) }
    };

    /// <summary>
    /// The same construction and duplicate-key rule apply here. Reading a SecondarySetting value
    /// that is not listed through the indexer throws KeyNotFoundException; a value missing from
    /// this table is what EnsureAllKeysLabelled reports.
    /// </summary>
    public static readonly Dictionary<SecondarySetting, string> SecondaryLabels = new Dictionary<SecondarySetting, string>
    {
        { SecondarySetting.Boj, StringResolver.ResolveString(-1973057618) },
        { SecondarySetting.Aon, StringResolver.ResolveString(-1973057723) },
        { SecondarySetting.Atb, StringResolver.ResolveString(-1973057672) },
        { SecondarySetting.Bnl, StringResolver.ResolveString(-1973057731) },
        { SecondarySetting.Bus, StringResolver.ResolveString(-1973126916) },
        { SecondarySetting.Caa, StringResolver.ResolveString(-1973126979) },
        { SecondarySetting.Cbr, StringResolver.ResolveString(-1973127063) },
        { SecondarySetting.Ccj, StringResolver.ResolveString(-1973127133) },
        { SecondarySetting.Bgg, StringResolver.ResolveString(-1973126693) },
        { SecondarySetting.Bfs, StringResolver.ResolveString(-1973126767) },
        { SecondarySetting.Bhz, StringResolver.ResolveString(-1973126723) },
        { SecondarySetting.Bgl, StringResolver.ResolveString(-1973126809) },
        { SecondarySetting.Bsp, StringResolver.ResolveString(-1973126897) },
        { SecondarySetting.Bee, StringResolver.ResolveString(-1973126859) },
        { SecondarySetting.Bll, StringResolver.ResolveString(-1973126455) },
        { SecondarySetting.Bln, StringResolver.ResolveString(-1973126432) },
        { SecondarySetting.Bnc, StringResolver.ResolveString(-1973126413) },
        { SecondarySetting.CustomCompanyLogoRepositoryId, nameof(SecondarySetting.CustomCompanyLogoRepositoryId) },
        { SecondarySetting.Language, nameof(SecondarySetting.Language) },
        { SecondarySetting.RecentlyOpenedProjectPathList, nameof(SecondarySetting.RecentlyOpenedProjectPathList) },
        { SecondarySetting.DorveToProjectCreated, nameof(SecondarySetting.DorveToProjectCreated) },
        { SecondarySetting.TerrainCreatorProjectCreated, nameof(SecondarySetting.TerrainCreatorProjectCreated) },
        { SecondarySetting.DorveToProjectSelected, nameof(SecondarySetting.DorveToProjectSelected) },
        { SecondarySetting.TerrainCreatorProjectSelected, nameof(SecondarySetting.TerrainCreatorProjectSelected) },
        { SecondarySetting.DorveToProjectSaved, nameof(SecondarySetting.DorveToProjectSaved) },
        { SecondarySetting.TerrainCreatorProjectSaved, nameof(SecondarySetting.TerrainCreatorProjectSaved) },
        { SecondarySetting.DorveToProjectFileOpened, nameof(SecondarySetting.DorveToProjectFileOpened) },
        { SecondarySetting.TerrainCreatorProjectFileOpened, nameof(SecondarySetting.TerrainCreatorProjectFileOpened) },
        { SecondarySetting.DorveToReferenceVertexList, nameof(SecondarySetting.DorveToReferenceVertexList) },
        { SecondarySetting.TerrainCreatorReferenceVertexList, nameof(SecondarySetting.TerrainCreatorReferenceVertexList) },
        { SecondarySetting.DorveToAntennaVertexList, nameof(SecondarySetting.DorveToAntennaVertexList) },
        { SecondarySetting.TerrainCreatorAntennaVertexList, nameof(SecondarySetting.TerrainCreatorAntennaVertexList) },
        { SecondarySetting.SelectedProjectTemplate, nameof(SecondarySetting.SelectedProjectTemplate) },
        { SecondarySetting.ProjectTemplates, nameof(SecondarySetting.ProjectTemplates) },
        { SecondarySetting.DorveToTeamProjectPath, nameof(SecondarySetting.DorveToTeamProjectPath) },
        { SecondarySetting.TerrainCreatorTeamProjectPath, nameof(SecondarySetting.TerrainCreatorTeamProjectPath) },
        { SecondarySetting.DorveToPersonalProjectPath, nameof(SecondarySetting.DorveToPersonalProjectPath) },
        { SecondarySetting.TerrainCreatorPersonalProjectPath, nameof(SecondarySetting.TerrainCreatorPersonalProjectPath) },
        { SecondarySetting.DorveToTeamRelativePath, nameof(SecondarySetting.DorveToTeamRelativePath) },
        { SecondarySetting.TerrainCreatorTeamRelativePath, nameof(SecondarySetting.TerrainCreatorTeamRelativePath) },
        { SecondarySetting.DorveToPersonalRelativePath, nameof(SecondarySetting.DorveToPersonalRelativePath) },
        { SecondarySetting.TerrainCreatorPersonalRelativePath, nameof(SecondarySetting.TerrainCreatorPersonalRelativePath) }
    };

    /// <summary>
    /// With Conditional("DEBUG"), the compiler drops every call to this method, including
    /// evaluation of its argument, at any call site compiled without the DEBUG symbol. The method
    /// must therefore return void, and release builds get no check.
    /// </summary>
    [Conditional("DEBUG")]
    private static void EnsureLabelsMatchKeys<TSettingEnum>(Dictionary<TSettingEnum, string> labels) where TSettingEnum : Enum
    {
        // Each label is compared with the enum's own ToString(). For a value with no named member,
        // that yields digits, so such a key can never match a name. Copying into a List runs the
        // Where filter once, rather than again for Any and again for the foreach.
        var mismatches = new List<KeyValuePair<TSettingEnum, string>>(labels.Where(x => x.Key.ToString() != x.Value));
        // The method does nothing when every label matches, which includes the case of an empty
        // dictionary.
        if (mismatches.Any())
        {
            // The message grows one formatted line per mismatch, in the dictionary's enumeration
            // order.
            var message = string.Empty;
            foreach (var mismatch in mismatches)
            {
                // The resolved format string receives the key and its current label as its two
                // arguments.
                var line = string.Format(StringResolver.ResolveString(-1973126513), mismatch.Key, mismatch.Value);
                // The separator is added only once text already exists. N mismatches therefore
                // give N lines joined by N-1 separators; for example, two mismatches give line1,
                // separator, line2.
                if (message != string.Empty)
                {
                    message += StringResolver.ResolveString(-1973044762);
                }

                message += line;
            }

            // The prefix uses the same resolved string id as the exception in
            // EnsureAllKeysLabelled, so both checks start their messages the same way.
            throw new Exception(StringResolver.ResolveString(-1973126482) + message);
        }
    }

    /// <summary>
    /// This method is also removed at call sites built without DEBUG. It tests the opposite
    /// direction from EnsureLabelsMatchKeys: enum values missing from the table, rather than table
    /// entries with the wrong text.
    /// </summary>
    [Conditional("DEBUG")]
    private static void EnsureAllKeysLabelled<TSettingEnum>(Dictionary<TSettingEnum, string> labels) where TSettingEnum : Enum
    {
        // Each value produced by EnumFacade.GetValues for TSettingEnum is kept when the dictionary
        // has no entry for it. Extra dictionary keys that the enum does not produce are not
        // reported here.
        var unmapped = new List<TSettingEnum>(EnumFacade.GetValues<TSettingEnum>().Where(value => !labels.ContainsKey(value)));
        // When every value has a label, the method returns without doing anything.
        if (unmapped.Any())
        {
            // string.Join calls ToString on each missing value, so the list shows enum names
            // joined by a resolved separator. The list is wrapped between two further resolved
            // strings. For two missing values A and B, the middle part reads A, separator, B.
            var message = StringResolver.ResolveString(-1973126553) + string.Join(StringResolver.ResolveString(-1973308909), unmapped) + StringResolver.ResolveString(-1973322246);
            // A single exception reports all missing values at once instead of stopping at the
            // first one found.
            throw new Exception(StringResolver.ResolveString(-1973126482) + message);
        }
    }
}
