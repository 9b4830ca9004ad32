/*
 * Measures the time between a start and a stop moment and sends it to HostBridge as a session
 * carrying one metric. Ranges come either from callers of RunAsync or, on every emission of the
 * BooChanges stream, from the date range source, which is created on demand.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

internal sealed class PerformanceReporter
    : IDateRangeRunner
{
    #region Private fields

    private readonly Func< IDateRangeSource > dateRangeSourceFactory;

    private IDateRangeSource? dateRangeSource;

    #endregion Private fields

    #region Constructor
    public PerformanceReporter(
        IBooStream booStream,
        Func< IDateRangeSource > dateRangeSourceFactory )
    {
        this.dateRangeSourceFactory = dateRangeSourceFactory;
        booStream.BooChanges().Subscribe(
            c =>
            {
                ReportLastDateRange();
            } );
    }
    #endregion Constructor

    #region Private properties

    private IDateRangeSource GetDateRangeSource()
    {
        // The factory runs only on first use; the instance is then cached for every later report.
        return dateRangeSource ?? ( dateRangeSource = dateRangeSourceFactory() );
    }
    #endregion Private properties

    #region Implementation of interface IDateRangeRunner

    Task IDateRangeRunner.RunAsync(
        DateTime start,
        DateTime stop )
    {
        ReportDuration( start, stop );

        return Task.CompletedTask;
    }

    #endregion Implementation of interface IDateRangeRunner

    #region Private methods

    /// <summary>
    /// If the source returns a null range, the report is skipped and no session is opened.
    /// </summary>
    private void ReportLastDateRange()
    {
        var timestamps = GetDateRangeSource().GetDateRange();

        if( timestamps != null )
        {
            ReportDuration( timestamps.Item1, timestamps.Item2 );
        }
    }

    private void ReportDuration( DateTime start, DateTime stop )
    {
        // Example: start and stop 1.25 seconds apart yield 1250. A stop earlier than start gives a
        // negative value, which is reported as is.
        var duration = stop - start;

        var milliseconds = duration.TotalMilliseconds;

        var measurement = new MetricEntry< double > { Name = StringResolver.ResolveString( -1973042945 ) };

        measurement.SetValue( milliseconds );

        var list = new List< IReportEntry > { measurement };

        HostBridge.BeginSession( StringResolver.ResolveString( -1973053266 ), string.Empty, ApplicationInfo.Application, start, list, false );
    }
    #endregion Private methods
}
