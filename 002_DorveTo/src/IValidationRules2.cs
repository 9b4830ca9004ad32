using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Toolkit.Validation;

/// <summary>
/// Checks raster files for import: what kind of file a path is, the import items a set of files
/// makes (tiles that touch are grouped), and whether the items fit a horizontal or compound
/// coordinate system.
/// </summary>
internal interface IValidationRules2
{
    ValidationMessage ValidateCoordinateEntry(IReadOnlyList<string> filePaths, string bandName, HorizontalCoordinateSystem refHCS, Func<double, bool> shadowPrecisionValidation);

    ValidationMessage ValidateCoordinateRange(IReadOnlyList<string> filePaths, string bandName, HorizontalCoordinateSystem refHCS, Func<double, bool> shadowPrecisionValidation);

    IEnumerable<ImportItem> ParseValidationItems(IEnumerable<string> tiffFilePaths);

    bool IsNumericText(string filePath);

    bool IsZalveRenFile(string filePath);
}
