/// <summary>
/// A window handle wrapped together with the EGL surface that renders into it, as handed out to
/// callers outside the platform layer.
/// </summary>
internal interface ISurfaceHost : INativeHandleHolder
{
}
