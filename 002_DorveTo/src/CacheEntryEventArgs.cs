using System.ComponentModel;

/// <summary>
/// A navigation of the embedded sign-in browser that failed: the address, the frame, the status
/// code and the browser object. A listener sets Cancel to stop the browser's own error handling.
/// </summary>
internal sealed class CacheEntryEventArgs : CancelEventArgs
{
    private readonly string url;
    private readonly string frameName;
    private readonly int statusCode;
    private readonly object browserObject;

    public CacheEntryEventArgs(string url, string frameName, int statusCode, object browserObject)
    {
        this.url = url;
        this.frameName = frameName;
        this.statusCode = statusCode;
        this.browserObject = browserObject;
    }

    public string GetFrameName() => frameName;

    public int GetStatusCode() => statusCode;
}
