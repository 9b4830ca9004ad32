/*
 * Disposable source of async progress callbacks taking a double, two also a string.
 */
using System;
using System.Threading.Tasks;

internal interface IProgressReporter : IDisposable
{
    Func<double, Task> OnStartAsync();
    Func<double, Task> OnStepAsync();
    Func<double, string, Task> OnMessageAsync();
    Func<double, string, Task> OnNotifyAsync();
}
