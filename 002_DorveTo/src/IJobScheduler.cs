/*
 * Controls terrain build jobs asynchronously. It reports progress per mode and step, with or
 * without a total, calculates everything, cancels a job by Guid, and completes.
 */
using System;
using System.Threading.Tasks;
using App.Views;

internal interface IJobScheduler
{
    Task ReportProgress(TerrainBuildMode mode, int step, double progress, int total);
    Task ReportStep(TerrainBuildMode mode, int step, double progress);
    Task CalculateAll();
    Task Cancel(Guid jobId);
    Task Complete();
}
