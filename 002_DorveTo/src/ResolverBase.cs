/*
 * Creates and drives an EGL rendering context. The first constructor picks desktop or ES OpenGL
 * from the surface flags and minimum version, binds that API, builds a configuration from the
 * display's buffer settings, creates a window or pbuffer surface if none exists, and creates the
 * context, optionally shared with another resolver's. The second constructor only records an
 * existing handle. Afterwards Attach makes the context current on DeviceConfig's surface, Reset3
 * swaps buffers, SetCount sets the swap interval, Resolve finds function addresses and Dispose2
 * destroys the context.
 */
using System;

abstract class ResolverBase : StartupSequence
{
    #region Abstract Member Declarations

    /// <summary>
    /// Implementations return a function address for the name and API flags, or zero so Resolve
    /// falls back to eglGetProcAddress.
    /// </summary>
    protected abstract nint ResolveAddress( nint config, ResolveFlags surfaceType_BindToTextureRGBA );

    #endregion

    protected readonly ResolveFlags ConfigFlags;
    /// <summary>
    /// Supplies the display and surface handles for swap, make-current and destroy calls; Attach
    /// can replace it.
    /// </summary>
    internal EglSurface DeviceConfig;

    CommandOptions creationFlags;

    public ResolverBase( AssemblyInfo display, EglSurface glContext, IBinding format, int minGlVersion, int maxGlVersion, CommandOptions surfaceType )
    {
        if( display == null ) throw new ArgumentNullException( nameof( display ) );
        if( glContext == null ) throw new ArgumentNullException( nameof( glContext ) );

        // Looked up before context creation so its handle can be passed as the share context; null
        // when format is null.
        var src = GetSharedResolver( format );

        DeviceConfig = glContext;
        // Desktop OpenGL is the default; only the Embedded flag selects ES, where minGlVersion 2
        // and 3 get their own flags and any other value the generic ES flag.
        ConfigFlags = ResolveFlags.OpenGL;

        if( surfaceType.HasFlag( CommandOptions.Embedded ) )
        {
            switch( minGlVersion )
            {
                case 2:
                    ConfigFlags = ResolveFlags.OpenGLES2;
                    break;

                case 3:
                    ConfigFlags = ResolveFlags.OpenGLES3;
                    break;
                default:
                    ConfigFlags = ResolveFlags.OpenGLES;
                    break;
            }
        }

        // The desktop API is bound when ConfigFlags shares a bit with ResolveFlags.OpenGL,
        // otherwise ES; EGL uses the bound API when the context is created below.
        var api = ( ConfigFlags & ResolveFlags.OpenGL ) != 0 ? EglApi.OpenGL : EglApi.OpenGLES;

        EglNative.eglBindAPI( api );

        var offscreen = surfaceType.HasFlag( CommandOptions.Offscreen );

        var renderableType = offscreen ? RenderableType.Pbuffer : RenderableType.Window;

        info = new SurfaceBuilder2().Build( renderableType, glContext.GetContext(), display.GetColor(),
            display.GetDepth(), display.GetStencil(), display.GetSamples(), display.GetAccumulator(),
            display.GetBuffers(), display.GetStereo(), ConfigFlags );

        // Without a configuration handle neither surface nor context can be made, so construction
        // stops here.
        if( !info.GetHandle().HasValue )
            throw new ItemException( "No configuration data was available for the specified EGL display." );

        nint configData = info.GetHandle().Value;

        // An existing surface is reused; one is created only when the surface handle is zero,
        // matching the window or pbuffer choice above.
        if( glContext.GetSurface() == IntPtr.Zero )
        {
            if( !offscreen )
                glContext.CreateWindowSurface( configData );
            else
                glContext.CreatePbufferSurface( configData );
        }

        int[] configRequestOutput = { 12440, minGlVersion, 12344 };

        // Zero means no sharing; otherwise the new context shares objects with the source
        // resolver's context.
        var fromConfig = src == null ? (nint)IntPtr.Zero : src.GetNativeSurface();

        SetNativeSurface( EglNative.CreateContextOrThrow( glContext.GetContext(), configData, fromConfig, configRequestOutput ) );

        SetCreationFlags( surfaceType );
    }

    int swapInterval = 1;

    public ResolverBase( NativeHandle4 handle, EglSurface glContext, IBinding format, int minGlVersion, int maxGlVersion, CommandOptions surfaceType )
    {
        // Records the handle and DeviceConfig only; no surface or context is created here.
        if( handle == NativeHandle4.Zero ) throw new ArgumentException( StringResolver.ResolveString( -1973202088 ) );
        if( glContext == null ) throw new ArgumentNullException( StringResolver.ResolveString( -1973078035 ) );

        DeviceConfig = glContext;
        key = handle;
    }

    #region Properties

    internal CommandOptions GetCreationFlags() => creationFlags;

    internal void SetCreationFlags( CommandOptions a ) => creationFlags = a;

    /// <summary>
    /// key holds the context handle; IsActive, Attach and Dispose2 all reach it through this
    /// getter.
    /// </summary>
    internal nint GetNativeSurface() => key.GetHandle();

    internal void SetNativeSurface( nint a ) => key = new NativeHandle4( a );

    #endregion

    public override void Reset3()
    {
        // Presents DeviceConfig's surface; on failure the message carries the handle and the EGL
        // error code.
        if( !EglNative.eglSwapBuffers( DeviceConfig.GetContext(), DeviceConfig.GetSurface() ) )
            throw new EglException( string.Format( StringResolver.ResolveString( -1973078032 ), key, EglNative.eglGetError() ) );
    }

    public override void Attach( INativeHandleHolder drawable )
    {
        if( drawable != null )
        {
            // An EglSurface replaces DeviceConfig directly and a device context supplies its
            // handle; any other holder keeps the current DeviceConfig but is still made current.
            if( drawable is EglSurface c )
                DeviceConfig = c;
            else if( drawable is IDeviceContext q )
                DeviceConfig = q.GetNativeHandle();

            if( !EglNative.eglMakeCurrent( DeviceConfig.GetContext(), DeviceConfig.GetSurface(), DeviceConfig.GetSurface(), GetNativeSurface() ) )
                throw new EglException( string.Format( "Error making '{0}' current: '{1}'.", key, EglNative.eglGetError() ) );
        }
        else
        {
            // A null drawable unbinds context and surfaces from the calling thread; the result is
            // not checked.
            EglNative.eglMakeCurrent( DeviceConfig.GetContext(), IntPtr.Zero, IntPtr.Zero, IntPtr.Zero );
        }
    }

    /// <summary>
    /// True only when this context is the one current on the calling thread.
    /// </summary>
    public override bool IsActive() => EglNative.eglGetCurrentContext() == GetNativeSurface();

    public override int Count() => swapInterval;

    public override void SetCount( int value )
    {
        // Negative intervals become 1. The field changes only when EGL accepts the value, so
        // Count reports the last accepted interval.
        if( value < 0 ) value = 1;

        // Call on the underlying interface and save the value if successful.
        if( EglNative.eglSwapInterval( DeviceConfig.GetContext(), value ) )
            swapInterval = value;
    }

    /// <summary>
    /// Binds or releases as Attach does, then waits for client-side rendering to finish.
    /// </summary>
    public override void OnChanged( INativeHandleHolder drawable )
    {
        Attach( drawable );
        EglNative.eglWaitClient();
    }

    public override nint Resolve( nint name )
    {
        // The subclass lookup runs first; eglGetProcAddress is used only when it returns zero.
        var n = ResolveAddress( name, ConfigFlags );

        if( n == IntPtr.Zero )
            n = EglNative.eglGetProcAddress( name );

        return n;
    }

    protected override void Dispose2( bool a )
    {
        // a is the disposing flag: only then is the context destroyed, but the disposed mark is
        // set either way, so repeat calls do nothing.
        if( !IsDisposed() )
        {
            if( a )
            {
                // Unbinds the context first when it is current on this thread, then destroys it.
                if( IsActive() )
                    EglNative.eglMakeCurrent( DeviceConfig.GetContext(), DeviceConfig.GetSurface(), DeviceConfig.GetSurface(), IntPtr.Zero );

                EglNative.eglDestroyContext( DeviceConfig.GetContext(), GetNativeSurface() );
            }

            SetDisposed( true );
        }
    }

    ResolverBase GetSharedResolver( IBinding a )
    {
        // A null binding means no share context; an IHandleResolver supplies its context, and any
        // other binding must itself be a ResolverBase or the cast throws.
        if( a == null ) return null;

        if( a is IHandleResolver source )
            return (ResolverBase)source.GetContext();

        // If is the same type, return.
        return (ResolverBase)a;
    }
}
