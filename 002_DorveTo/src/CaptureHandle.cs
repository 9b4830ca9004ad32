using System;

/// <summary>
/// The capture handle that CaptureController hands out: captures through its capture function and
/// ends the capture on Dispose.
/// </summary>
internal sealed class CaptureHandle : ICaptureHandle
{
    private readonly Func<string, int, int, bool> capture;

    private readonly Action end;

    public CaptureHandle(Func<string, int, int, bool> capture, Action end)
    {
        this.capture = capture;
        this.end = end;
    }

    public bool Capture(string path, int width, int height)
    {
        return this.capture(path, width, height);
    }

    public void Dispose()
    {
        this.end();
    }
}
