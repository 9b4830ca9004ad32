internal sealed class NativeDeviceSession : INativeSession
{
    private INativeHandleHolder handleHolder;
    private NativeHandle4 contextHandle;

    #region Constructors
    private NativeDeviceSession(INativeHandleHolder window)
    {
        if (window is NativeWindowHandle2)
        {
            SetHandleHolder(window);
            return;
        }

        SetHandleHolder(new NativeWindowHandle2(NativeApi2.CreateWindowFrom(window.GetHandle()), (NativeWindowHandle2)null));
    }

    public NativeDeviceSession(AssemblyInfo mode, INativeHandleHolder window, IBinding sharedContext, int major, int minor, CommandOptions flags)
        : this(window)
    {
        lock (NativeApi2.Sync)
        {
            bool retry;
            do
            {
                Configure(mode, sharedContext, major, minor, flags);
                SetContextHandle(new NativeHandle4(NativeApi2.Gl.CreateContext(GetHandleHolder().GetHandle())));
                retry = GetContextHandle() == NativeHandle4.Zero && ReflectionBinder.TryAdvance(ref mode);
            } while (retry);

            if (GetContextHandle() == NativeHandle4.Zero)
            {
                string errorMessage = NativeApi2.GetError();
                throw new EglException(errorMessage);
            }

            info = ReadMode(GetContextHandle(), out flags);
        }

        key = Factories.CurrentKey();
    }

    private INativeHandleHolder GetHandleHolder()
    {
        return handleHolder;
    }

    private void SetHandleHolder(INativeHandleHolder holder)
    {
        handleHolder = holder;
    }

    private NativeHandle4 GetContextHandle()
    {
        return contextHandle;
    }

    private void SetContextHandle(NativeHandle4 handle)
    {
        contextHandle = handle;
    }

    private static AssemblyInfo ReadMode(NativeHandle4 handle, out CommandOptions flags)
    {
        flags = default(CommandOptions);
        int accumRed;
        NativeApi2.Gl.GetAttribute(ConfigKey.AccumRedSize, out accumRed);

        int accumGreen;
        NativeApi2.Gl.GetAttribute(ConfigKey.AccumGreenSize, out accumGreen);

        int accumBlue;
        NativeApi2.Gl.GetAttribute(ConfigKey.AccumBlueSize, out accumBlue);

        int accumAlpha;
        NativeApi2.Gl.GetAttribute(ConfigKey.AccumAlphaSize, out accumAlpha);

        int buffers;
        NativeApi2.Gl.GetAttribute(ConfigKey.DoubleBuffer, out buffers);

        buffers++;

        int red;
        NativeApi2.Gl.GetAttribute(ConfigKey.RedSize, out red);

        int green;
        NativeApi2.Gl.GetAttribute(ConfigKey.GreenSize, out green);

        int blue;
        NativeApi2.Gl.GetAttribute(ConfigKey.BlueSize, out blue);

        int alpha;
        NativeApi2.Gl.GetAttribute(ConfigKey.AlphaSize, out alpha);

        int depth;
        NativeApi2.Gl.GetAttribute(ConfigKey.DepthSize, out depth);

        int stencil;
        NativeApi2.Gl.GetAttribute(ConfigKey.StencilSize, out stencil);

        int samples;
        NativeApi2.Gl.GetAttribute(ConfigKey.MultisampleSamples, out samples);

        int stereo;
        NativeApi2.Gl.GetAttribute(ConfigKey.Stereo, out stereo);

        int majorVersion;
        NativeApi2.Gl.GetAttribute(ConfigKey.MajorVersion, out majorVersion);

        int minorVersion;
        NativeApi2.Gl.GetAttribute(ConfigKey.MinorVersion, out minorVersion);

        int contextFlags;
        NativeApi2.Gl.GetAttribute(ConfigKey.ContextFlags, out contextFlags);

        int embedded;
        NativeApi2.Gl.GetAttribute(ConfigKey.EmbeddedContext, out embedded);

        int profile;
        NativeApi2.Gl.GetAttribute(ConfigKey.ProfileMask, out profile);

        if (embedded != 0)
        {
            if ((profile & 4) != 0)
                flags |= CommandOptions.Embedded;
        }

        if ((contextFlags & 1) != 0)
            flags |= CommandOptions.Debug;

        if ((profile & 1) != 0)
            flags |= CommandOptions.ForwardCompatible;

        ColorChannels color = new ColorChannels(red, green, blue, alpha);
        ColorChannels accum = new ColorChannels(accumRed, accumGreen, accumBlue, accumAlpha);

        return new AssemblyInfo(color, depth, stencil, samples, accum, buffers, stereo != 0);
    }

    private static void ResetAttributes()
    {
        NativeApi2.Gl.SetAttribute(ConfigKey.AccumAlphaSize, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.AccumRedSize, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.AccumGreenSize, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.AccumBlueSize, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.DoubleBuffer, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.AlphaSize, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.RedSize, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.GreenSize, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.BlueSize, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.DepthSize, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.MultisampleBuffers, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.MultisampleSamples, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.StencilSize, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.Stereo, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.MajorVersion, 1);
        NativeApi2.Gl.SetAttribute(ConfigKey.MinorVersion, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.ContextFlags, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.EmbeddedContext, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.ProfileMask, 0);
        NativeApi2.Gl.SetAttribute(ConfigKey.ShareWithCurrent, 0);
    }

    private static void Configure(AssemblyInfo mode, IBinding sharedContext, int major, int minor, CommandOptions flags)
    {
        SurfaceFlags profile = default(SurfaceFlags);

        ResetAttributes();

        ColorChannels channels = mode.GetAccumulator();
        if (channels.GetBitsPerPixel() > 0)
        {
            NativeApi2.Gl.SetAttribute(ConfigKey.AccumAlphaSize, channels.GetAlpha());

            NativeApi2.Gl.SetAttribute(ConfigKey.AccumRedSize, channels.GetRed());

            NativeApi2.Gl.SetAttribute(ConfigKey.AccumGreenSize, channels.GetGreen());

            NativeApi2.Gl.SetAttribute(ConfigKey.AccumBlueSize, channels.GetBlue());
        }

        if (mode.GetBuffers() > 0)
            NativeApi2.Gl.SetAttribute(ConfigKey.DoubleBuffer, mode.GetBuffers() > 1 ? 1 : 0);

        if (mode.GetColor() > (ColorChannels)0)
        {
            channels = mode.GetColor();
            NativeApi2.Gl.SetAttribute(ConfigKey.AlphaSize, channels.GetAlpha());

            channels = mode.GetColor();
            NativeApi2.Gl.SetAttribute(ConfigKey.RedSize, channels.GetRed());

            channels = mode.GetColor();
            NativeApi2.Gl.SetAttribute(ConfigKey.GreenSize, channels.GetGreen());

            channels = mode.GetColor();
            NativeApi2.Gl.SetAttribute(ConfigKey.BlueSize, channels.GetBlue());
        }

        if (mode.GetDepth() > 0)
            NativeApi2.Gl.SetAttribute(ConfigKey.DepthSize, mode.GetDepth());

        if (mode.GetSamples() > 0)
        {
            NativeApi2.Gl.SetAttribute(ConfigKey.MultisampleBuffers, 1);
            NativeApi2.Gl.SetAttribute(ConfigKey.MultisampleSamples, mode.GetSamples());
        }

        if (mode.GetStencil() > 0)
            NativeApi2.Gl.SetAttribute(ConfigKey.StencilSize, 1);

        if (mode.GetStereo())
            NativeApi2.Gl.SetAttribute(ConfigKey.Stereo, 1);

        if (major > 0)
        {
            if (ContextRegistrar.IsMacOS() && major >= 3 && (flags & CommandOptions.Embedded) == 0)
            {
                profile |= SurfaceFlags.Core;

                if (major == 3 && minor < 2)
                    minor = 2;
            }

            NativeApi2.Gl.SetAttribute(ConfigKey.MajorVersion, major);

            NativeApi2.Gl.SetAttribute(ConfigKey.MinorVersion, minor);
        }

        if ((flags & CommandOptions.Debug) != 0)
            NativeApi2.Gl.SetAttribute(ConfigKey.ContextFlags, ConfigValue.Debug);

        if ((flags & CommandOptions.Embedded) != 0)
        {
            profile |= SurfaceFlags.Embedded;

            NativeApi2.Gl.SetAttribute(ConfigKey.EmbeddedContext, 1);
        }

        if ((flags & CommandOptions.ForwardCompatible) != 0)
            profile |= SurfaceFlags.Core;

        if (profile != 0)
            NativeApi2.Gl.SetAttribute(ConfigKey.ProfileMask, profile);

        if (sharedContext != null)
        {
            if (sharedContext.GetInnerReady())
            {
                NativeApi2.Gl.SetAttribute(ConfigKey.ShareWithCurrent, 1);
                return;
            }

            global::System.Diagnostics.Trace.WriteLine(StringResolver.ResolveString(-1973085477));
        }
    }
    #endregion // Constructors

    #region Public
    public static NativeHandle4 QueryStatus()
    {
        return new NativeHandle4(NativeApi2.Gl.GetCurrentContext());
    }

    public override void Reset3()
    {
        NativeApi2.Gl.SwapWindow(GetHandleHolder().GetHandle());
    }

    public override void Attach(INativeHandleHolder window)
    {
        int status;
        if (window != null)
        {
            global::System.IntPtr windowPointer = window.GetHandle();

            NativeHandle4 lockstate = GetContextHandle();
            status = NativeApi2.Gl.MakeCurrent(windowPointer, lockstate.GetHandle());
        }
        else
            status = NativeApi2.Gl.MakeCurrent(global::System.IntPtr.Zero, global::System.IntPtr.Zero);
    }

    public override global::System.IntPtr Resolve(global::System.IntPtr a)
    {
        return NativeApi2.Gl.GetProcAddress(a);
    }

    public override bool IsActive()
    {
        return Factories.CurrentKey() == GetContextHandle();
    }

    public override int Count()
    {
        return NativeApi2.Gl.GetSwapInterval();
    }

    public override void SetCount(int value)
    {
        NativeApi2.Gl.SetSwapInterval(value);
    }
    #endregion // Public

    protected override void Dispose2(bool a)
    {
        if (!IsDisposed())
        {
            if (a)
            {
                lock (NativeApi2.Sync)
                {
                    NativeHandle4 lockstate = GetContextHandle();

                    NativeApi2.Gl.DeleteContext(lockstate.GetHandle());
                }
            }

            SetDisposed(true);
        }
    }
}
