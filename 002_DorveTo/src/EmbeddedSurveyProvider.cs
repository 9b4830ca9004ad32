using System;

/// <summary>
/// Stand-in for the X11 windowing backend (windows, GLX contexts and input devices on a Unix with
/// an X display). The backend itself is not part of this source: this plain stand-in lets
/// ServiceLocator pick it when ContextRegistrar.IsLinux() reports an X display, and every window,
/// context and input request throws PlatformNotSupportedException.
/// </summary>
internal class EmbeddedSurveyProvider : FallbackServiceBase
{
    private const string NotAvailable = "The X11 windowing backend is not part of this build.";

    public override IWindowHost CreateBuilder(int x, int y, int width, int height, string title, AssemblyInfo info, CreateFlags flags, ScreenCell cell)
        => throw new PlatformNotSupportedException(NotAvailable);

    public override ICoordinateConverter GetCoordinateConverter()
        => throw new PlatformNotSupportedException(NotAvailable);

    public override IBinding Bind(AssemblyInfo info, INativeHandleHolder holder, IBinding shared, bool wrap, int count, int depth, CommandOptions options)
        => throw new PlatformNotSupportedException(NotAvailable);

    public override IBinding BindAlt(NativeHandle4 handle, INativeHandleHolder holder, IBinding shared, bool wrap, int count, int depth, CommandOptions options)
        => throw new PlatformNotSupportedException(NotAvailable);

    public override Factories.ObservationSet GetWriter()
        => throw new PlatformNotSupportedException(NotAvailable);

    public override IReader GetReader()
        => throw new PlatformNotSupportedException(NotAvailable);

    public override IPointSource GetPointSource()
        => throw new PlatformNotSupportedException(NotAvailable);

    public override IIndexedLookup GetSession()
        => throw new PlatformNotSupportedException(NotAvailable);
}
