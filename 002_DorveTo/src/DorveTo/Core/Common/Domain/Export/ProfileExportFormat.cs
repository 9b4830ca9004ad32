/*
 * Profile export formats, each with a Description that holds its extension text, ".csv" or ".dxf".
 */
namespace DorveTo.Core.Common.Domain.Export
{
    using System.ComponentModel;

    enum ProfileExportFormat
    {
        [Description(".csv")]
        Csv,

        [Description(".dxf")]
        Dxf
    }
}
