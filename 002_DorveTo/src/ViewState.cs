using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Export;

/// <summary>
/// A survey export to a KML document; FeatureLayerRenderer writes it. The path is the file chosen by the user.
/// </summary>
internal class ViewState : SurveyExportBase
{
    public ViewState(HorizontalCoordinateSystem coordinateSystem, string path, IDictionary<string, ICollection<IPropertyProvider>> surveys)
        : base(SurveyExportFormat.Kml, coordinateSystem, path, surveys)
    {
    }
}
