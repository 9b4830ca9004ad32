using System.Runtime.CompilerServices;
using System.Threading.Tasks;

/// <summary>
/// A task that can be awaited directly.
/// </summary>
internal readonly struct AwaitableTask<T>
{
    private readonly Task<T> _task;

    public AwaitableTask(Task<T> task)
    {
        _task = task;
    }

    public TaskAwaiter<T> GetAwaiter()
    {
        return _task.GetAwaiter();
    }
}
