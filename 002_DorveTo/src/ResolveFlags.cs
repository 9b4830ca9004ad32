using System;

/// <summary>
/// The client APIs an EGL config must render with (the EGL renderable-type bits). ResolverBase
/// asks for a config with them, and its resolvers use them to pick the library that holds an
/// entry point: OpenGLES2 or OpenGLES3 the ES 2 library, OpenGLES the ES 1 library, OpenGL the
/// desktop one.
/// </summary>
[Flags]
internal enum ResolveFlags
{
    OpenGLES = 0x0001,
    OpenGLES2 = 0x0004,
    OpenGL = 0x0008,
    OpenGLES3 = 0x0040,
}
