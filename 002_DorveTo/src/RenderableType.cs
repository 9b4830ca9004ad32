/// <summary>
/// The kind of EGL surface a config must support (the EGL surface-type bits).
/// </summary>
internal enum RenderableType
{
    Pbuffer = 0x0001,
    Window = 0x0004,
}
