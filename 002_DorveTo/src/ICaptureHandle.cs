using System;

/// <summary>
/// An open capture of the view: each Capture saves an image of the given size to the path; Dispose
/// ends the capture.
/// </summary>
internal interface ICaptureHandle : IDisposable
{
    bool Capture(string path, int width, int height);
}
