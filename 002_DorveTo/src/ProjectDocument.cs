using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Export;

/// <summary>
/// A survey export to shapefiles; SurveyReportRenderer writes it. The path is the file chosen by the user.
/// </summary>
internal sealed class ProjectDocument : SurveyExportBase
{
    public ProjectDocument(HorizontalCoordinateSystem coordinateSystem, string path, IDictionary<string, ICollection<IPropertyProvider>> surveys)
        : base(SurveyExportFormat.Shp, coordinateSystem, path, surveys)
    {
    }
}
