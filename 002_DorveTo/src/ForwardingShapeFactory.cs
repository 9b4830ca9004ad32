/*
 * Forwards builder, coordinate, reader, point-source and session requests to an inner
 * IBuilderFactory, but handles binding itself with EGL. Bind and BindAlt both take the holder as
 * an IDeviceContext and open an ANGLE platform display from its inner pointer. They create an
 * EglSurface and set it as the context's native handle, then wrap it in a NativeResourceHolder,
 * which is stored on the context and returned. GetWriter hands out a delegate that wraps whichever
 * EGL context is current when it runs.
 */
using System;

sealed class ForwardingShapeFactory : FallbackServiceBase
{
    const int PlatformAngle               = 12802;
    const int PlatformAngleType           = 12803;
    const int PlatformAngleMaxMajor       = 12804;
    const int PlatformAngleMaxMinor       = 12805;
    const int PlatformAngleTypeD3D9       = 12807;
    const int PlatformAngleTypeD3D11      = 12808;
    const int PlatformAngleDeviceType     = 12809;
    const int PlatformAngleDeviceHardware = 12810;
    const int PlatformAngleTypeOpenGl     = 12813;
    const int EglNone                     = 12344;

    readonly IBuilderFactory factory;

    public ForwardingShapeFactory( IBuilderFactory factory ) => 
        this.factory = factory;

    public override IWindowHost CreateBuilder( int x, int y, int width, int height, string name, AssemblyInfo info, CreateFlags flags, ScreenCell cell ) => 
        factory.CreateBuilder( x, y, width, height, name, info, flags, cell );

    public override ICoordinateConverter GetCoordinateConverter() => 
        factory.GetCoordinateConverter();

    public override IBinding Bind( AssemblyInfo info, INativeHandleHolder holder, IBinding parent, bool shared, int version, int sampleCount, CommandOptions options )
    {
        // The holder must be an IDeviceContext, or this cast throws InvalidCastException.
        var context  = ( IDeviceContext ) holder;
        var surface  = CreateSurface( context, version, options );
        var resource = new NativeResourceHolder( info, surface, parent, version, sampleCount, options );

        // Surface creation has already set the context's native handle, so by this point the
        // context holds both the surface and the resource that wraps it.
        context.SetStore( resource );

        return resource;
    }

    public override IBinding BindAlt( NativeHandle4 handle, INativeHandleHolder holder, IBinding parent, bool shared, int version, int sampleCount, CommandOptions options )
    {
        var context  = ( IDeviceContext ) holder;
        var surface  = CreateSurface( context, version, options );
        var resource = new NativeResourceHolder( handle, surface, parent, version, sampleCount, options );

        context.SetStore( resource );

        return resource;
    }

    /// <summary>
    /// eglGetCurrentContext is called each time the delegate runs, not when GetWriter is called, so
    /// the result depends on the calling thread's current context.
    /// </summary>
    public override Factories.ObservationSet GetWriter() => 
        () => new NativeHandle4( EglNative.eglGetCurrentContext() );

    public override IReader GetReader() => 
        factory.GetReader();

    public override IPointSource GetPointSource() => 
        factory.GetPointSource();

    public override IIndexedLookup GetSession() => 
        factory.GetSession();

    /// <summary>
    /// True when any bit of flag is set in options.
    /// </summary>
    static bool HasFlag( CommandOptions options, CommandOptions flag ) => 
        ( options & flag ) != 0;

    EglSurface CreateSurface( IDeviceContext context, int version, CommandOptions options )
    {
        var display = GetPlatformDisplay( context.GetInnerPointer(), options, version );
        var surface = new EglSurface( context.GetHandle(), display );

        context.SetNativeHandle( surface );

        return surface;
    }

    IntPtr GetPlatformDisplay( IntPtr nativeDisplay, CommandOptions options, int version )
    {
        // The default renderer depends on the version: 2 gives D3D9, any other value gives D3D11.
        // The explicit flags then override it and are checked in the order D3D11, D3D9, OpenGL, so
        // the first one set wins. For example, version 2 with UseDirect3D11 and UseOpenGl set
        // gives D3D11.
        var rendererType = version == 2 ? PlatformAngleTypeD3D9 : PlatformAngleTypeD3D11;

        if( HasFlag( options, CommandOptions.UseDirect3D11 ) )
            rendererType = PlatformAngleTypeD3D11;
        else if( HasFlag( options, CommandOptions.UseDirect3D9 ) )
            rendererType = PlatformAngleTypeD3D9;
        else if( HasFlag( options, CommandOptions.UseOpenGl ) )
            rendererType = PlatformAngleTypeOpenGl;

        // Attribute keys and values alternate in pairs and end with EglNone; -1 is passed for both
        // the max major and max minor entries, and the device type is hardware.
        var attributes = new[]
        {
            PlatformAngleType,       rendererType,
            PlatformAngleMaxMajor,   -1,
            PlatformAngleMaxMinor,   -1,
            PlatformAngleDeviceType, PlatformAngleDeviceHardware,
            EglNone
        };

        return EglNative.eglGetPlatformDisplayEXT( PlatformAngle, nativeDisplay, attributes );
    }
}
