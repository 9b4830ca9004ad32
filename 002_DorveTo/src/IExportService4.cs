/*
 * Asynchronous exports of stockpile data or a cut/fill map in a chosen format, or driven by three
 * flags.
 */
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Export;

internal interface IExportService4
{
	Task ExportStockpile(StockpileExportFormat format);

	Task ExportCutFillMap(CutFillMapExportFormat format);

	Task ExportWithFlags(bool first, bool second, bool third);
}
