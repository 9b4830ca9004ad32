/// <summary>
/// Times one frame of a message loop: a report comes back from EndFrame only when the frame took
/// too long.
/// </summary>
internal interface ExtentTarget
{
    void BeginFrame();

    /// <summary>
    /// Null or empty when the frame stayed within its limit; else what the frame spent its time
    /// on.
    /// </summary>
    string EndFrame();
}
