namespace DorveTo.Core.Common.Domain.Export
{
    using System.ComponentModel;

    /// <summary>
    /// Not a real enum. Just for UI display purposes. Based on <see cref="SurveyExportFormat"/>.
    /// </summary>
    enum StockpileExportFormat
    {
        /// <summary>
        /// Mirrors only the survey formats that stockpiles offer, so keep it in step with
        /// SurveyExportFormat.
        /// </summary>
        [Description(".csv")]
        Csv,
        [Description(".shp")]
        Shp,
    }
}
