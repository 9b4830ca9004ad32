/*
 * Contract for an asynchronous run over a range given by two DateTime values.
 */
using System;
using System.Threading.Tasks;

internal interface IDateRangeRunner
{
    Task RunAsync(DateTime from, DateTime to);
}
