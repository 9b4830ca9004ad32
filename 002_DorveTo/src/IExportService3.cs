/// <summary>
/// Exports asynchronously in a chosen survey export format, or exports check points.
/// </summary>
internal interface IExportService3 {
    System.Threading.Tasks.Task ExportAsync(DorveTo.Core.Common.Domain.Export.SurveyExportFormat format);
    System.Threading.Tasks.Task ExportCheckPointsAsync();
}
