using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Export;

/// <summary>
/// A survey export to a DXF drawing; MeasurementLabelWriter writes it. The path is the file chosen by the user.
/// </summary>
internal sealed class DxfSurveyExport : SurveyExportBase
{
    public DxfSurveyExport(HorizontalCoordinateSystem coordinateSystem, string path, IDictionary<string, ICollection<IPropertyProvider>> surveys)
        : base(SurveyExportFormat.Dxf, coordinateSystem, path, surveys)
    {
    }
}
