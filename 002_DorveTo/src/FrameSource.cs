using System;
using System.Threading.Tasks;

/// <summary>
/// Immutable holder for a native handle, its size and a refresh callback.
/// </summary>
internal sealed class FrameSource
{
    private readonly IntPtr handle;
    private readonly int width;
    private readonly int height;
    private readonly Func<Task> refreshCallback;

    public FrameSource(IntPtr handle, int width, int height, Func<Task> refreshCallback)
    {
        this.handle = handle;
        this.width = width;
        this.height = height;
        this.refreshCallback = refreshCallback;
    }

    public IntPtr GetHandle()
    {
        return handle;
    }

    public int Width => width;

    public int Height => height;

    public Func<Task> GetRefreshCallback()
    {
        return refreshCallback;
    }
}
