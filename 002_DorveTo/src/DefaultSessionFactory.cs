using System;

/// <summary>
/// Stand-in for the windowing backend that runs on the native windowing API (NativeApi2), which
/// takes precedence over the operating system backends. The backend itself is not part of this
/// source: this plain stand-in lets ServiceLocator pick it when ContextRegistrar.UsesNativeApi()
/// reports that API in use, and every window, context and input request throws
/// PlatformNotSupportedException.
/// </summary>
internal class DefaultSessionFactory : FallbackServiceBase
{
    private const string NotAvailable = "The native windowing API backend is not part of this build.";

    private static bool usingDefaultContext;

    /// <summary>
    /// Whether full screen covers the desktop in its current mode (the default context) rather than
    /// switching the display mode; the screen list sets it as a screen or one of its modes is picked.
    /// </summary>
    public static bool IsUsingDefaultContext() => usingDefaultContext;

    public static void SetUsingDefaultContext(bool value) => usingDefaultContext = value;

    public override IWindowHost CreateBuilder(int x, int y, int width, int height, string title, AssemblyInfo info, CreateFlags flags, ScreenCell cell)
        => throw new PlatformNotSupportedException(NotAvailable);

    public override ICoordinateConverter GetCoordinateConverter()
        => throw new PlatformNotSupportedException(NotAvailable);

    public override IBinding Bind(AssemblyInfo info, INativeHandleHolder holder, IBinding shared, bool wrap, int count, int depth, CommandOptions options)
        => CreateCommand(info, holder, shared, wrap, count, depth, options);

    /// <summary>
    /// Bind goes through here, so a derived factory can adjust the request before it is made.
    /// </summary>
    public virtual IBinding CreateCommand(AssemblyInfo info, INativeHandleHolder holder, IBinding shared, bool wrap, int count, int depth, CommandOptions options)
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
