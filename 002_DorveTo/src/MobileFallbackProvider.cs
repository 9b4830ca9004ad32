/*
 * Provider that turns a window holder into an EGL-backed NativeResourceHolder. Both bind methods
 * cast the holder, resolve a display, create an EglSurface for the window and wrap it. GetWriter
 * hands Factories a key source that reads the current EGL context.
 */
using System;

internal sealed class MobileFallbackProvider : NativeModuleFactory
{
    /// <summary>
    /// The holder must be a NativeHandleHolder, or the cast throws.
    /// </summary>
    public override IBinding Bind(AssemblyInfo info, INativeHandleHolder holder, IBinding shared, bool wrap, int count, int depth, CommandOptions options)
    {
        NativeHandleHolder window = (NativeHandleHolder)holder;
        IntPtr display = GetDisplay(window.GetDisplayHandle());
        EglSurface surface = new EglSurface(window.GetHandle(), display);
        return new NativeResourceHolder(info, surface, shared, count, depth, options);
    }

    /// <summary>
    /// Same as Bind, except the result is keyed by an existing handle instead of assembly info; the
    /// same cast applies to the holder.
    /// </summary>
    public override IBinding BindAlt(NativeHandle4 handle, INativeHandleHolder holder, IBinding shared, bool wrap, int count, int depth, CommandOptions options)
    {
        NativeHandleHolder window = (NativeHandleHolder)holder;
        IntPtr display = GetDisplay(window.GetDisplayHandle());
        EglSurface surface = new EglSurface(window.GetHandle(), display);
        return new NativeResourceHolder(handle, surface, shared, count, depth, options);
    }

    public override Factories.ObservationSet GetWriter()
    {
        // The context is read on each call of the delegate, not once when GetWriter runs.
        return () => new NativeHandle4(EglNative.eglGetCurrentContext());
    }

    /// <summary>
    /// When the window's display yields no EGL display, this falls back to the default display,
    /// which EGL identifies by a zero native display.
    /// </summary>
    private IntPtr GetDisplay(IntPtr nativeDisplay)
    {
        IntPtr display = EglNative.eglGetDisplay(nativeDisplay);
        if (display == IntPtr.Zero)
        {
            display = EglNative.eglGetDisplay(IntPtr.Zero);
        }
        return display;
    }
}
