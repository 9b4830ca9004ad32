/// <summary>
/// The error code that eglGetError returns; EGL_SUCCESS when the last call succeeded.
/// </summary>
internal enum EglError
{
    Success = 0x3000,
}
