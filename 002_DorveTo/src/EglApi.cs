/// <summary>
/// The rendering API that eglBindAPI binds.
/// </summary>
internal enum EglApi
{
    OpenGLES = 0x30A0,
    OpenGL = 0x30A2,
}
