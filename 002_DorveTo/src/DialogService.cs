/// <summary>
/// Starts a capture and returns an ICaptureHandle representing it.
/// </summary>
internal interface DialogService
{
    ICaptureHandle BeginCapture();
}
