/*
 * Turns named 3D points into measurement records by querying a height source at each point and
 * reporting progress after every point. Saving computes the minimum, maximum, average and root
 * mean square of each record's residual, which is the point-column value minus the terrain-column
 * value, and shows these in a form. Only when the form is submitted and a file name is chosen does
 * it write a CSV with one line per record, then a summary file beside it, and then try to open
 * both. Both interface methods are explicit implementations, so callers reach them through
 * IPointImporter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Csv;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class PointStatisticsExporter : IPointImporter
{
    private readonly ITextService textService;

    private readonly IUnitSettings2 unitSettings;

    private readonly IFileDialogService fileDialogService;

    private readonly INumberFormatter numberFormatter;

    private readonly IFormSubmitter formSubmitter;

    public PointStatisticsExporter(ITextService textService, IUnitSettings2 unitSettings, IFileDialogService fileDialogService, INumberFormatter numberFormatter, IFormSubmitter formSubmitter)
    {
        this.textService = textService;
        this.unitSettings = unitSettings;
        this.fileDialogService = fileDialogService;
        this.numberFormatter = numberFormatter;
        this.formSubmitter = formSubmitter;
    }

    /// <summary>
    /// Points are handled one at a time, in order, and the callback is awaited after each one with
    /// the fraction done. For four points it receives 0.25, 0.5, 0.75 and 1.0. An empty list skips
    /// the loop, returns an empty list and never reports progress.
    /// </summary>
    async Task<List<MeasurementRecord>> IPointImporter.ImportPointsAsync(IReadOnlyList<Tuple<string, int?, Vector32>> points, IMeasurementSource heightResolver, Func<double, Task> progressCallback)
    {
        double processed = 0;
        double total = points.Count;
        List<MeasurementRecord> records = new List<MeasurementRecord>();

        foreach (Tuple<string, int?, Vector32> point in points)
        {
            // Item3 is the 3D position and the height is looked up at the Point2D made from it;
            // Item1 and Item2 are copied as the label and the optional number.
            double height = heightResolver.ComputeValue(GeometryHelper.ToPoint2D(point.Item3));

            records.Add(
                new MeasurementRecord(
                    point.Item1,
                    point.Item2,
                    point.Item3.X,
                    point.Item3.Y,
                    point.Item3.Z,
                    height));

            processed++;

            await progressCallback(processed / total);
        }

        return records;
    }

    async Task IPointImporter.SavePoints(IReadOnlyList<MeasurementRecord> records, bool useControlPoints)
    {
        // An empty record list returns at once with no form, file or message, so ComputeStatistics
        // never runs on zero residuals.
        if (records.Any())
        {
            // The texts are formatted once and reused for both the form and the summary file, so
            // the two always match.
            Tuple<string, string, string, string> statistics = FormatStatistics(records);
            string minimumError = statistics.Item1;
            string maximumError = statistics.Item2;
            string averageError = statistics.Item3;
            string rootMeanSquareError = statistics.Item4;

            string title = useControlPoints
                ? StringResources.ControlPointStatistics
                : StringResources.CheckPointStatistics; 

            // Nothing is written unless the submission reports success; the record count is passed
            // as text alongside the four statistics.
            bool submitted = await formSubmitter.TrySubmitFormAsync(title, records.Count.ToString(), minimumError, maximumError, averageError, rootMeanSquareError);

            if (submitted)
            {
                string filter = StringResources.Text + StringResolver.ResolveString(-1973052202);
                var fileName = await textService.Apply(filter, 1, false);

                // A null or empty result from the file-name prompt ends the save silently.
                if (!string.IsNullOrEmpty(fileName))
                {
                    string format = numberFormatter.GetDefaultFormat();

                    // The seven header columns are label, number, two resolved names, point value,
                    // terrain value and error; each record line below must keep this order.
                    CsvBuilder csvBuilder = new CsvBuilder(
                        new List<string>
                        {
                            StringResources.Descriptor,
                            StringResources.Number,
                            StringResolver.ResolveString(-1973331365),
                            StringResolver.ResolveString(-1973204360),
                            StringResources.Point + StringResolver.ResolveString(-1973052190),
                            StringResources.Terrain + StringResolver.ResolveString(-1973052190),
                            StringResources.Error
                        },
                        format);

                    foreach (MeasurementRecord record in records)
                    {
                        // A null count becomes an empty cell instead of a formatted number.
                        string count = record?.GetCount()?.ToString() ?? string.Empty;
                        string distance = numberFormatter.Format(record.GetDistance());
                        string bearing = numberFormatter.Format(record.GetBearing());
                        string pointHeight = numberFormatter.Format(record.GetSlope());
                        string terrainHeight = numberFormatter.Format(record.GetHeight());
                        // The error column holds the same residual that ComputeStatistics uses,
                        // but it goes through the number formatter, not LengthToDisplay.
                        string error = numberFormatter.Format(record.GetSlope() - record.GetHeight());

                        List<string> line = new List<string>
                        {
                            record.GetLabel(),
                            count,
                            distance,
                            bearing,
                            pointHeight,
                            terrainHeight,
                            error
                        };

                        csvBuilder.AddCsvLine(line);
                    }

                    try
                    {
                        // The CSV is saved before the summary is written, so an IOException while
                        // writing the summary leaves the CSV in place and still shows the warning.
                        csvBuilder.Save(fileName);

                        // The summary keeps the CSV's directory and base name, and a resolved
                        // suffix replaces the CSV extension.
                        string summaryFileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName)) + StringResolver.ResolveString(-1973052181);

                        string summary = string.Format(StringResolver.ResolveString(-1973052283), StringResources.NumberOfPoints, records.Count, StringResources.MinimumError, minimumError) +
                                      StringResolver.ResolveString(-1973090293) + StringResources.MaximumError + StringResolver.ResolveString(-1973082143) + maximumError + StringResolver.ResolveString(-1973090293) + StringResources.AverageError + StringResolver.ResolveString(-1973082143) + averageError + StringResolver.ResolveString(-1973052259) + rootMeanSquareError;
                        File.WriteAllText(summaryFileName, summary);

                        // Any failure to open a file is swallowed, so a completed save is never
                        // reported as an error; if the first start throws, the second is not
                        // tried.
                        try
                        {
                            Process.Start(fileName);
                            Process.Start(summaryFileName);
                        }
                        catch
                        {
                        }
                    }
                    catch (IOException)
                    {
                        // Only IOException is caught; the warning message includes the chosen file
                        // name.
                        string caption = MessageResources.FailedToSaveFile_WarningCaption;
                        string message = string.Format(MessageResources.FailedToSaveFile_WarningMessage, fileName, StringResolver.ResolveString(-1973052241));
                        await fileDialogService.RenameAsync(message, caption);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The statistics are converted with LengthToDisplay before formatting. The unit abbreviation is
    /// appended only when a unit set is available; otherwise the texts are bare numbers.
    /// </summary>
    private Tuple<string, string, string, string> FormatStatistics(IEnumerable<MeasurementRecord> records)
    {
        (double minimum, double maximum, double average, double rootMeanSquare) = ComputeStatistics(records);

        // The statistics are computed on raw residuals, and only the four results pass through
        // LengthToDisplay.
        double minimumLength = unitSettings.LengthToDisplay(minimum);
        double maximumLength = unitSettings.LengthToDisplay(maximum);
        double averageLength = unitSettings.LengthToDisplay(average);
        double rootMeanSquareLength = unitSettings.LengthToDisplay(rootMeanSquare);

        string format = StringResolver.ResolveString(-1973035297);
        string minimumText = minimumLength.ToString(format);
        string maximumText = maximumLength.ToString(format);
        string averageText = averageLength.ToString(format);
        string rootMeanSquareText = rootMeanSquareLength.ToString(format);

        UnitSet? unitSet = unitSettings.GetUnitSet();

        if (unitSet != null)
        {
            UnitSet units = (UnitSet)unitSettings.GetUnitSet();

            // All four texts get the same resolved separator and the abbreviation of the length
            // unit.
            minimumText += StringResolver.ResolveString(-1973307195) + MeasurementSystemHelper.Abbreviation(units.LengthUnit);
            maximumText += StringResolver.ResolveString(-1973307195) + MeasurementSystemHelper.Abbreviation(units.LengthUnit);
            averageText += StringResolver.ResolveString(-1973307195) + MeasurementSystemHelper.Abbreviation(units.LengthUnit);
            rootMeanSquareText += StringResolver.ResolveString(-1973307195) + MeasurementSystemHelper.Abbreviation(units.LengthUnit);
        }

        return new Tuple<string, string, string, string>(minimumText, maximumText, averageText, rootMeanSquareText);
    }

    /// <summary>
    /// Returns the minimum, maximum, mean and root mean square of the residuals. Residuals 1 and -3
    /// give weight 0.5, minimum -3, maximum 1, average 0.5·1 + 0.5·(-3) = -1, mean square 0.5·1 +
    /// 0.5·9 = 5, and a root mean square of √5 ≈ 2.236.
    /// </summary>
    private Tuple<double, double, double, double> ComputeStatistics(IEnumerable<MeasurementRecord> records)
    {
        List<double> residuals = records.Select(record => record.GetSlope() - record.GetHeight()).ToList();

        // Weighting each residual by 1/n as it is summed gives the mean in one pass, with no
        // division at the end.
        double weight = 1.0 / residuals.Count;

        // Seeding with the extreme double values lets the first residual replace both bounds.
        double minimum = double.MaxValue;
        double maximum = double.MinValue;
        double average = 0;
        double meanSquare = 0;

        foreach (double residual in residuals)
        {
            minimum = Math.Min(residual, minimum);
            maximum = Math.Max(residual, maximum);
            average += weight * residual;
            meanSquare += weight * Math.Pow(residual, 2);
        }

        double rootMeanSquare = Math.Sqrt(meanSquare);

        return new Tuple<double, double, double, double>(minimum, maximum, average, rootMeanSquare);
    }
}
