using System;

// The enums that GlApi (the stand-in for the OpenGL binding, see GlApi.cs) takes, with the values
// OpenGL gives them; only the values the renderers use.

internal enum ResultCode3
{
    NoError = 0,
    OutOfMemory = 0x0505,
}

internal enum ShaderType
{
    FragmentShader = 0x8B30,
    VertexShader = 0x8B31,
    GeometryShader = 0x8DD9,
}

internal enum ShaderParameter
{
    CompileStatus = 0x8B81,
}

internal enum ProgramParameter
{
    LinkStatus = 0x8B82,
}

internal enum BufferTarget
{
    ArrayBuffer = 0x8892,
    ElementArrayBuffer = 0x8893,
}

internal enum BufferUsage
{
    StaticDraw = 0x88E4,
}

internal enum TextureUnit
{
    Texture0 = 0x84C0,
    Texture1 = 0x84C1,
    Texture2 = 0x84C2,
    Texture3 = 0x84C3,
    Texture4 = 0x84C4,
    Texture5 = 0x84C5,
}

internal enum TextureTarget
{
    Texture2D = 0x0DE1,
    TextureCubeMap = 0x8513,
    TextureCubeMapPositiveX = 0x8515,
    TextureCubeMapNegativeX = 0x8516,
    TextureCubeMapPositiveY = 0x8517,
    TextureCubeMapNegativeY = 0x8518,
    TextureCubeMapPositiveZ = 0x8519,
    TextureCubeMapNegativeZ = 0x851A,
    Texture2DArray = 0x8C1A,
}

// The targets GenerateMipmap takes.
internal enum GlTextureTarget
{
    Texture2D = 0x0DE1,
    Texture2DArray = 0x8C1A,
}

internal enum TextureParameterName
{
    TextureMagFilter = 0x2800,
    TextureMinFilter = 0x2801,
    TextureWrapS = 0x2802,
    TextureWrapT = 0x2803,
    TextureWrapR = 0x8072,
    TextureMaxLevel = 0x813D,
}

internal enum InternalFormat
{
    Rgb = 0x1907,
    Rgba = 0x1908,
    Rgba8 = 0x8058,
    R32f = 0x822E,
    Rgba32f = 0x8814,
    Rgb32f = 0x8815,
}

internal enum PixelFormat2
{
    Red = 0x1903,
    Rgb = 0x1907,
    Rgba = 0x1908,
}

internal enum PixelType
{
    UnsignedByte = 0x1401,
    Float = 0x1406,
}

internal enum GlDataType
{
    UnsignedByte = 0x1401,
    Float = 0x1406,
}

internal enum DrawElementsType
{
    UnsignedInt = 0x1405,
}

internal enum GlPrimitiveMode
{
    Points = 0x0000,
    Triangles = 0x0004,
    TriangleStrip = 0x0005,
}

internal enum FramebufferTarget
{
    Framebuffer = 0x8D40,
}

internal enum FramebufferAttachment
{
    ColorAttachment0 = 0x8CE0,
    DepthAttachment = 0x8D00,
}

internal enum DrawBufferMode
{
    ColorAttachment0 = 0x8CE0,
}

internal enum RenderbufferTarget
{
    Renderbuffer = 0x8D41,
}

internal enum RenderbufferFormat
{
    DepthComponent = 0x1902,
}

internal enum EnableCap
{
    CullFace = 0x0B44,
    DepthTest = 0x0B71,
    Blend = 0x0BE2,
    ProgramPointSize = 0x8642,
}

internal enum BlendEquationMode
{
    FuncAdd = 0x8006,
}

internal enum BlendingFactor
{
    SrcAlpha = 0x0302,
    OneMinusSrcAlpha = 0x0303,
}

internal enum CullFaceMode
{
    Back = 0x0405,
}

internal enum DepthFunction
{
    Less = 0x0201,
}

[Flags]
internal enum ClearBufferMask
{
    DepthBufferBit = 0x0100,
    ColorBufferBit = 0x4000,
}
