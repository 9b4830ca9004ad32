/// <summary>
/// The Cocoa GL context parameters (NSOpenGLContextParameter) the context reads and writes: the
/// swap interval.
/// </summary>
internal enum PropertyKind
{
    SwapInterval = 222
}
