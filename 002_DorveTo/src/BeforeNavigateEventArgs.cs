using System.ComponentModel;

/// <summary>
/// A navigation the embedded sign-in browser is about to make: the address, the posted data (null
/// when none), the headers, the browser's flags, the target frame and the browser object. A
/// listener sets Cancel to stop the navigation.
/// </summary>
public sealed class BeforeNavigateEventArgs : CancelEventArgs
{
    private readonly string url;
    private readonly byte[] postData;
    private readonly string headers;
    private readonly int flags;
    private readonly string targetFrameName;
    private readonly object browserObject;

    public BeforeNavigateEventArgs(string url, byte[] postData, string headers, int flags, string targetFrameName, object browserObject)
    {
        this.url = url;
        this.postData = postData;
        this.headers = headers;
        this.flags = flags;
        this.targetFrameName = targetFrameName;
        this.browserObject = browserObject;
    }

    public string GetUrl() => url;
}
