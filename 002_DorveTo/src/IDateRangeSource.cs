/*
 * Returns a date range as a tuple of two DateTime values.
 */
using System;

internal interface IDateRangeSource
{
    Tuple<DateTime, DateTime> GetDateRange();
}
