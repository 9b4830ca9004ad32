using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Validation;

internal sealed class ZalveRenService : IValidationRules2
{
    private readonly ICoordinateSystemService coordinateSystemService;
    private readonly IValidationRules validationRules;
    private readonly ICoordinateSystemFactory2 coordinateSystemFactory;

    public ZalveRenService(ICoordinateSystemService terrainProcessingManager,
        IValidationRules terrainDataValidator,
        ICoordinateSystemFactory2 terrainReportLoader)
    {
        coordinateSystemService = terrainProcessingManager;
        validationRules = terrainDataValidator;
        coordinateSystemFactory = terrainReportLoader;
    }

    ValidationMessage IValidationRules2.ValidateCoordinateEntry(
        IReadOnlyList<string> filePaths,
        string bandName,
        HorizontalCoordinateSystem refHCS,
        Func<double, bool> shadowPrecisionValidation)
    {
        var validationMessage = validationRules.ValidateHorizontal(
            filePaths.ToArray(),
            bandName,
            refHCS,
            1,
            shadowPrecisionValidation);

        return validationMessage;
    }

    ValidationMessage IValidationRules2.ValidateCoordinateRange(
        IReadOnlyList<string> filePaths,
        string bandName,
        HorizontalCoordinateSystem refHCS,
        Func<double, bool> shadowPrecisionValidation)
    {
        var validationMessage = validationRules.ValidateCompound(
            filePaths.ToArray(),
            bandName,
            CoordinateSystemFacade.WithEllipsoidalHeight(refHCS),
            2,
            shadowPrecisionValidation);

        return validationMessage;
    }

    IEnumerable<ImportItem> IValidationRules2.ParseValidationItems(IEnumerable<string> tiffFilePaths)
    {
        var filePaths = tiffFilePaths.ToList();

        var importItems = new List<ImportItem>();
        while (filePaths.Any())
        {
            var loadedFilePaths = new List<string>();
            var filePath = filePaths[index: 0];
            filePaths.RemoveAt(index: 0);
            loadedFilePaths.Add(filePath);

            using (var report =
                   coordinateSystemFactory.CreateHorizontalSystem(
                       filePath,
                       null))
            {
                var coordinateBoundaries = GetBoundarySegments(report);
                var isGeoTiff = report is IElevationGrid;
                var trimmedPath = ProductSettings.TrimLeading(filePath);
                var unitText = report.GetUnitText();
                var horizontalSystem = coordinateSystemService.FindHorizontalSystem(unitText);
                var scale = report.GetMinimum();
                bool isDegrees = false;
                if (horizontalSystem == null)
                {
                    if (CoordinateChecks.IsWithinBounds(report.GetValue(string.Empty)) && Math.Abs(scale) < 0.001)
                    {
                        horizontalSystem = coordinateSystemService.GetDefaultHorizontalSystem();
                        isDegrees = true;
                    }
                }

                var description = report.GetDescription();
                var unitSet = coordinateSystemService.ParseUnitSet(unitText);
                var lengthUnit = unitSet?.LengthUnit;

                var eleChange =
                    !report.IsLocked() && !isDegrees
                        ? lengthUnit.HasValue
                            ? MeasurementSystemHelper.ConvertTo(lengthUnit.Value, LengthUnit.Meter, scale)
                            : scale
                        : MeasurementSystemHelper.ConvertTo(LengthUnit.Degree, LengthUnit.Meter, scale);
                for (var i = 0; i < filePaths.Count; i++)
                {
                    var fp = filePaths[i];

                    using (var terrainFileReport =
                           coordinateSystemFactory.CreateHorizontalSystem(
                               fp,
                               null))
                    {
                        if (IsCompatible(report, terrainFileReport, out _))
                        {
                            var comparingCoordinatesBoundaries = GetBoundarySegments(terrainFileReport);

                            var overlappedCoordinates = new HashSet<PointPair2>();
                            foreach (var cbb1 in coordinateBoundaries)
                            {
                                foreach (var cbb2 in comparingCoordinatesBoundaries)
                                {
                                    double v = GeometryHelper.Distance(cbb1.Start, cbb2.End);
                                    double v1 = GeometryHelper.Distance(cbb1.End, cbb2.Start);

                                    if (v < 1 && v1 < 1)
                                    {
                                        overlappedCoordinates.Add(cbb1);
                                        break;
                                    }
                                }
                            }

                            if (overlappedCoordinates.Any())
                            {
                                coordinateBoundaries.RemoveAll(
                                    a => overlappedCoordinates.Contains(a));
                                comparingCoordinatesBoundaries.RemoveAll(
                                    a => overlappedCoordinates.Contains(new PointPair2(a.End, a.Start)));

                                coordinateBoundaries.AddRange(comparingCoordinatesBoundaries);
                                loadedFilePaths.Add(fp);
                                filePaths.RemoveAt(i);
                                i = -1;
                            }
                        }
                    }
                }

                importItems.Add(new ImportItem(
                    trimmedPath,
                    unitText,
                    horizontalSystem,
                    GeometryExtensions.BoundsOf(
                        coordinateBoundaries.SelectMany(segment => GeometryExtensions3.GetEndpoints(segment)).ToList()),
                    loadedFilePaths,
                    isGeoTiff,
                    description,
                    eleChange));
            }
        }

        return importItems;
    }

    bool IValidationRules2.IsNumericText(string filePath)
    {
        using (var report =
               coordinateSystemFactory.CreateCompoundCoordinateSystem(
                   filePath,
                   null))
        {
            return report?.GetPixelCount() == 1;
        }
    }

    bool IValidationRules2.IsZalveRenFile(string filePath)
    {
        using (var report =
               coordinateSystemFactory.CreateCoordinateSystem(
                   filePath,
                   null,
                   0f))
        {
            return report?.GetCount() == 2;
        }
    }

    private static List<PointPair2> GetBoundarySegments(IPropertyBag report)
    {
        Rectangle2 bb = report.GetValue(string.Empty);
        var firstCBB = new Point2D(bb.GetMinX(), bb.GetMinY());
        var secondCBB = new Point2D(bb.GetMaxX(), bb.GetMinY());
        var thirdCBB = new Point2D(bb.GetMinX(), bb.GetMaxY());
        var fourthCBB = new Point2D(bb.GetMaxX(), bb.GetMaxY());
        return new List<PointPair2>
        {
            new PointPair2(firstCBB, thirdCBB),
            new PointPair2(thirdCBB, fourthCBB),
            new PointPair2(fourthCBB, secondCBB),
            new PointPair2(secondCBB, firstCBB)
        };
    }

    private static bool IsCompatible(IPropertyBag report,
        IPropertyBag terrainFileReport,
        out string errorMessage)
    {
        errorMessage = $"Geotiff file {Path.GetFileName(terrainFileReport.GetName())}" +
                       $" does not have a same pixel size{Environment.NewLine}";

        var mappingToleranceX = report.GetMinimum() / terrainFileReport.GetMinimum();
        var mappingToleranceY = report.GetMaximum() / terrainFileReport.GetMaximum();
        if (mappingToleranceX > 1.001 || mappingToleranceX < 0.999 ||
            mappingToleranceY > 1.001 || mappingToleranceY < 0.999)
        {
            errorMessage += "Missmatch on pixel size on X and Y";

            return false;
        }

        if (!report.GetUnitText().Equals(
                terrainFileReport.GetUnitText()))
        {
            errorMessage += $"Band name does not match";

            return false;
        }

        if (report.GetType()
                != terrainFileReport.GetType())
        {
            errorMessage += $"File type does not match";

            return false;
        }

        if (!Path.GetExtension(report.GetName())
                .ToUpper()
                .Equals(Path.GetExtension(terrainFileReport.GetName())
                    .ToUpper()))
        {
            errorMessage += $"Extension does not match";

            return false;
        }

        return true;
    }
}
