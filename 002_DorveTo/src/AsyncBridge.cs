using System;
using System.Threading.Tasks;

/// <summary>
/// Runs delegates and reports their outcome as a task.
/// </summary>
internal static class AsyncBridge
{
    public static async Task RunAsync(Action action)
    {
        action();
    }

    public static async Task<T> RunAsync<T>(Func<T> func)
    {
        return func();
    }
}
