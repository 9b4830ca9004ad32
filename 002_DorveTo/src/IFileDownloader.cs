/*
 * Works over a ReadOnlyPointList with measurement sources and reports progress through an async
 * callback that takes a double. DownloadFile returns SampleStatistics for one source.
 * DownloadRange returns one optional Vector32 per source for two sources.
 */
using System;
using System.Threading.Tasks;

internal interface IFileDownloader
{
    Task<SampleStatistics> DownloadFile(ReadOnlyPointList points, IMeasurementSource source, Func<double, Task> progress);
    Task<(Vector32?, Vector32?)> DownloadRange(ReadOnlyPointList points, IMeasurementSource firstSource, IMeasurementSource secondSource, Func<double, Task> progress);
}
