/// <summary>
/// The attributes of a Cocoa GL pixel format request (NSOpenGLPixelFormatAttribute); a request is a
/// flat list of attributes, some followed by their value, ended by 0.
/// </summary>
internal enum ListItem2
{
    DoubleBuffer = 5,
    Stereo = 6,
    ColorSize = 8,
    DepthSize = 12,
    StencilSize = 13,
    AccumSize = 14,
    SampleBuffers = 55,
    Samples = 56,
    Accelerated = 73,
    OpenGLProfile = 99
}
