using System;

/// <summary>
/// Stand-in for the EGL provider on X11, used for embedded (OpenGL ES) contexts. The backend itself
/// is not part of this source: this plain stand-in lets ServiceLocator pick it when EGL is present
/// on X11, the current context is read from EGL, and every window, context and input request throws
/// PlatformNotSupportedException.
/// </summary>
internal sealed class DesktopFallbackProvider : FallbackServiceBase
{
    private const string NotAvailable = "The X11 EGL backend is not part of this build.";

    public override IWindowHost CreateBuilder(int x, int y, int width, int height, string title, AssemblyInfo info, CreateFlags flags, ScreenCell cell)
        => throw new PlatformNotSupportedException(NotAvailable);

    public override ICoordinateConverter GetCoordinateConverter()
        => throw new PlatformNotSupportedException(NotAvailable);

    public override IBinding Bind(AssemblyInfo info, INativeHandleHolder holder, IBinding shared, bool wrap, int count, int depth, CommandOptions options)
        => throw new PlatformNotSupportedException(NotAvailable);

    public override IBinding BindAlt(NativeHandle4 handle, INativeHandleHolder holder, IBinding shared, bool wrap, int count, int depth, CommandOptions options)
        => throw new PlatformNotSupportedException(NotAvailable);

    /// <summary>
    /// The delegate reads the EGL context current on the calling thread each time it is invoked.
    /// </summary>
    public override Factories.ObservationSet GetWriter()
        => () => new NativeHandle4(EglNative.eglGetCurrentContext());

    public override IReader GetReader()
        => throw new PlatformNotSupportedException(NotAvailable);

    public override IPointSource GetPointSource()
        => throw new PlatformNotSupportedException(NotAvailable);

    public override IIndexedLookup GetSession()
        => throw new PlatformNotSupportedException(NotAvailable);
}
