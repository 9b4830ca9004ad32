/*
 * Cut/fill map export formats; the single member Csv carries the text ".csv" as its Description.
 */
namespace DorveTo.Core.Common.Domain.Export
{
    using System.ComponentModel;

    enum CutFillMapExportFormat
    {
        [Description(".csv")]
        Csv
    }
}
