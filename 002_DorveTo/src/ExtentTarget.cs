/// <summary>
/// Times the frames of a message loop: BeginFrame and EndFrame bracket one frame, and EndFrame
/// names what kept a slow frame from processing messages (null or empty when the frame was on
/// time).
/// </summary>
internal interface ExtentTarget
{
    void BeginFrame();

    string EndFrame();
}
