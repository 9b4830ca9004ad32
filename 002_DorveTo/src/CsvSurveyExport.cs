using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Export;

/// <summary>
/// A survey export to a CSV point list; CsvExportWriter writes it. The path is the file chosen by the user.
/// </summary>
internal sealed class CsvSurveyExport : SurveyExportBase
{
    public CsvSurveyExport(HorizontalCoordinateSystem coordinateSystem, string path, IDictionary<string, ICollection<IPropertyProvider>> surveys)
        : base(SurveyExportFormat.Csv, coordinateSystem, path, surveys)
    {
    }
}
