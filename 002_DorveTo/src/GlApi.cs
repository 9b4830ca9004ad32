using System;
using System.Threading;

/// <summary>
/// A plain stand-in for the OpenGL binding that the renderers call. No GL context exists here, so
/// the calls draw nothing and do nothing: Gen*/Create* hand out increasing ids, GetUniformLocation
/// hands out an id too, and the status queries report success (GetError reports no error,
/// CheckFramebufferStatus reports a complete framebuffer, GetShader/GetProgram report a compiled or
/// linked status); the info logs are empty. The enums it takes are in GlApiEnums.cs. A GL context
/// also makes one and loads its entry points (INativeSession.Reset): Execute loads none.
/// </summary>
internal sealed class GlApi
{
    // GL_FRAMEBUFFER_COMPLETE
    private const int FramebufferComplete = 0x8CD5;

    private static int _lastId;

    public void Execute()
    {
    }

    private static int NextId()
    {
        return Interlocked.Increment(ref _lastId);
    }

    public static int GenBuffer() => NextId();
    public static int GenTexture() => NextId();
    public static int GenFramebuffer() => NextId();
    public static int GenRenderbuffer() => NextId();
    public static int GenVertexArray() => NextId();
    public static int CreateProgram() => NextId();
    public static int CreateShader(ShaderType type) => NextId();
    public static int GetUniformLocation(int program, string name) => NextId();

    public static ResultCode3 GetError() => ResultCode3.NoError;
    public static int CheckFramebufferStatus(FramebufferTarget target) => FramebufferComplete;

    public static void GetShader(int shader, ShaderParameter name, out int value)
    {
        value = 1;
    }

    public static void GetProgram(int program, ProgramParameter name, out int value)
    {
        value = 1;
    }

    public static string GetShaderInfoLog(int shader) => string.Empty;
    public static string GetProgramInfoLog(int program) => string.Empty;

    public static void ShaderSource(int shader, string source) { }
    public static void CompileShader(int shader) { }
    public static void AttachShader(int program, int shader) { }
    public static void DetachShader(int program, int shader) { }
    public static void DeleteShader(int shader) { }
    public static void LinkProgram(int program) { }
    public static void UseProgram(int program) { }

    public static void BindBuffer(BufferTarget target, int buffer) { }
    public static void BufferData<T>(BufferTarget target, int size, T[] data, BufferUsage usage) where T : struct { }
    public static void DeleteBuffer(int buffer) { }
    public static void BindVertexArray(int array) { }

    public static void ActiveTexture(TextureUnit unit) { }
    public static void BindTexture(TextureTarget target, int texture) { }
    public static void DeleteTexture(int texture) { }
    public static void TexParameter(TextureTarget target, TextureParameterName name, ref int value) { }
    public static void GenerateMipmap(GlTextureTarget target) { }
    public static void TexImage2D(TextureTarget target, int level, InternalFormat internalFormat, int width, int height, int border, PixelFormat2 format, PixelType type, IntPtr pixels) { }
    public static void TexImage2D<T>(TextureTarget target, int level, InternalFormat internalFormat, int width, int height, int border, PixelFormat2 format, PixelType type, T[] pixels) where T : struct { }
    public static void TexImage3D<T>(TextureTarget target, int level, InternalFormat internalFormat, int width, int height, int depth, int border, PixelFormat2 format, PixelType type, T[] pixels) where T : struct { }

    public static void BindFramebuffer(FramebufferTarget target, int framebuffer) { }
    public static void BindRenderbuffer(RenderbufferTarget target, int renderbuffer) { }
    public static void RenderbufferStorage(RenderbufferTarget target, RenderbufferFormat format, int width, int height) { }
    public static void FramebufferRenderbuffer(FramebufferTarget target, FramebufferAttachment attachment, RenderbufferTarget renderbufferTarget, int renderbuffer) { }
    public static void FramebufferTexture(FramebufferTarget target, FramebufferAttachment attachment, int texture, int level) { }
    public static void FramebufferTextureLayer(FramebufferTarget target, FramebufferAttachment attachment, int texture, int level, int layer) { }
    public static void DrawBuffers(int count, DrawBufferMode[] buffers) { }

    public static void Uniform1(int location, int value) { }
    public static void Uniform1(int location, float value) { }
    public static void Uniform4(int location, int count, float[] value) { }
    public static void UniformMatrix4(int location, int count, bool transpose, float[] value) { }

    public static void EnableVertexAttribArray(int index) { }
    public static void DisableVertexAttribArray(int index) { }
    public static void VertexAttribDivisor(int index, int divisor) { }
    public static void VertexAttribPointer(int index, int size, GlDataType type, bool normalized, int stride, int offset) { }
    public static void VertexAttribPointer(int index, int size, GlDataType type, bool normalized, int stride, IntPtr offset) { }

    public static void Enable(EnableCap cap) { }
    public static void Disable(EnableCap cap) { }
    public static void BlendEquation(BlendEquationMode mode) { }
    public static void BlendFunc(BlendingFactor source, BlendingFactor destination) { }
    public static void CullFace(CullFaceMode mode) { }
    public static void DepthFunc(DepthFunction function) { }
    public static void DepthMask(bool flag) { }
    public static void ClearColor(float red, float green, float blue, float alpha) { }
    public static void Clear(ClearBufferMask mask) { }

    public static void DrawArrays(GlPrimitiveMode mode, int first, int count) { }
    public static void DrawElements(GlPrimitiveMode mode, int count, DrawElementsType type, IntPtr indices) { }
    public static void DrawElementsInstanced(GlPrimitiveMode mode, int count, DrawElementsType type, IntPtr indices, int instanceCount) { }
}
