/*
 * Reads point records from a delimited text file into drawable items and returns them with an
 * optional validation message. The extension is checked first. A CsvReader is then opened with six
 * logical column keys, each mapped to a list of accepted header labels, and the same keys are
 * later used to read values. X and Y columns are required, an optional EPSG code sets one
 * coordinate system shared by all items, and a Z column decides between 3D PointFeature and 2D
 * PointItem results. Any exception ends the import with an error message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Csv;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class CsvCoordinateImporter : IMessageFactory
{
    private readonly ICoordinateSystemService coordinateSystemService;

    public CsvCoordinateImporter(ICoordinateSystemService coordinateSystemService)
    {
        this.coordinateSystemService = coordinateSystemService;
    }

    ImportResult IMessageFactory.Import(string path)
    {
        var items = new List<DrawableItem>();
        ValidationMessage message = null;

        string extension = Path.GetExtension(path)?.ToLower();
        // Only an extension that, after lower-casing, equals one of two resolved strings passes.
        // Because && binds tighter than ||, the test reads null OR (not first AND not second). A
        // null path gives a null extension and is rejected.
        if (extension == null || !extension.Equals(StringResolver.ResolveString(-1973044357)) && !extension.Equals(StringResolver.ResolveString(-1973044466)))
        {
            message = new ValidationMessage(StringResolver.ResolveString(-1973044459), ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty);
            return new ImportResult(items, message);
        }

        // The keys added here are the same ones later passed to HasHeader and the Get...FromRecord
        // calls; the label lists supply the header names that may stand for each key.
        var headers = new Dictionary<string, IReadOnlyList<string>>();
        headers.Add(StringResolver.ResolveString(-1973366733), CsvConstants.XCoordinateLabels.ToList());
        headers.Add(StringResolver.ResolveString(-1973204153), CsvConstants.YCoordinateLabels.ToList());
        headers.Add(StringResolver.ResolveString(-1973035820), CsvConstants.ZCoordinateLabels.ToList());
        headers.Add(StringResolver.ResolveString(-1973035576), CsvConstants.DescriptorLabels.ToList());
        headers.Add(StringResolver.ResolveString(-1973380158), CsvConstants.NumberLabels.ToList());
        headers.Add(StringResolver.ResolveString(-1973035610), CsvConstants.LayerLabels.ToList());

        try
        {
            using (var reader = new CsvReader(path, headers))
            {
                // Only the X and Y keys are checked; Z, descriptor, number and layer are optional.
                if (!reader.HasHeader(StringResolver.ResolveString(-1973366733)) || !reader.HasHeader(StringResolver.ResolveString(-1973204153)))
                {
                    message = new ValidationMessage(StringResolver.ResolveString(-1973051863), string.Format(ImportExportResources.CannotInterpretHeaderMessage, Environment.NewLine), ImportExportResources.CannotInterpretHeaderCaption, string.Empty);
                    return new ImportResult(items, message);
                }

                // With no code, coordinateSystem stays null and every item is created without one.
                // With a code, one system is built before reading rows and shared by all items.
                int? epsgCode = reader.GetEpsgCodeFromCommentLine();
                CompoundCoordinateSystem coordinateSystem = null;
                if (epsgCode.HasValue)
                {
                    coordinateSystem = CoordinateSystemFacade.GetCompound(coordinateSystemService.LookupHorizontalSystem(epsgCode.Value), null);
                }

                string sourceName = Path.GetFileNameWithoutExtension(path);
                // The layer source is picked once, before any row is read. For example, a path
                // ending in survey plus an accepted extension, with no layer column, gives every
                // item the layer survey.
                Func<string> readLayer = reader.HasHeader(StringResolver.ResolveString(-1973035610))
                    ? new Func<string>(() => reader.GetStringValueFromRecord(StringResolver.ResolveString(-1973035610)))
                    : new Func<string>(() => sourceName);

                // A Z column switches the whole file to 3D, so one import never mixes PointFeature
                // and PointItem results.
                if (reader.HasHeader(StringResolver.ResolveString(-1973035820)))
                {
                    while (reader.ReadNextRecord())
                    {
                        double? x = reader.GetDoubleValueFromRecord(StringResolver.ResolveString(-1973366733));
                        double? y = reader.GetDoubleValueFromRecord(StringResolver.ResolveString(-1973204153));
                        double? z = reader.GetDoubleValueFromRecord(StringResolver.ResolveString(-1973035820));
                        // A row where any of the three reads yields null is skipped with no
                        // message.
                        if (x.HasValue && y.HasValue && z.HasValue)
                        {
                            string name = ReadSourceName(reader);
                            int? number = ReadNumber(reader);
                            string layer = readLayer();
                            var position = new Vector32(x.Value, y.Value, z.Value);
                            // Color and symbol size are left null.
                            items.Add(new PointFeature(name, number, layer, coordinateSystem, default(Color?), default(PointSymbolSize?), position));
                        }
                    }
                }
                else
                {
                    while (reader.ReadNextRecord())
                    {
                        double? x = reader.GetDoubleValueFromRecord(StringResolver.ResolveString(-1973366733));
                        double? y = reader.GetDoubleValueFromRecord(StringResolver.ResolveString(-1973204153));
                        // In 2D mode only X and Y must yield values; otherwise the row is skipped.
                        if (x.HasValue && y.HasValue)
                        {
                            string name = ReadSourceName(reader);
                            int? number = ReadNumber(reader);
                            string layer = readLayer();
                            var position = new Point2D(x.Value, y.Value);
                            items.Add(new PointItem(name, number, layer, coordinateSystem, default(Color?), default(PointSymbolSize?), position));
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            // Any exception from the reader, the system lookup or item construction ends here.
            // Items collected before the failure are still returned alongside the error message.
            message = new ValidationMessage(StringResolver.ResolveString(-1973044920), ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty);
            return new ImportResult(items, message);
        }

        // On success the message is still null.
        return new ImportResult(items, message);
    }

    /// <summary>
    /// The descriptor column's value becomes the item name.
    /// </summary>
    internal static string ReadSourceName(CsvReader reader)
    {
        return reader.GetStringValueFromRecord(StringResolver.ResolveString(-1973035576));
    }

    /// <summary>
    /// The nullable number is passed to the item as read, so an absent value stays null.
    /// </summary>
    internal static int? ReadNumber(CsvReader reader)
    {
        return reader.GetIntValueFromRecord(StringResolver.ResolveString(-1973380158));
    }
}
