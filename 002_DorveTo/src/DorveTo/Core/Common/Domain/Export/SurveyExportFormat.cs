/*
 * Five survey export formats, from Dxf (0) to Kml (4); the extension text shown for each comes
 * from its Description attribute, not from the member name.
 */
namespace DorveTo.Core.Common.Domain.Export
{
    using System.ComponentModel;

    enum SurveyExportFormat
    {
        [Description(".dxf")]
        Dxf,

        [Description(".xml")]
        Xml,

        [Description(".shp")]
        Shp,

        [Description(".csv")]
        Csv,

        [Description(".kml")]
        Kml
    }
}
