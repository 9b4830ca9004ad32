/*
 * Combines an inner native handle holder with an EglSurface and a ResolverBase store, both
 * assigned later through setters. Handle queries go to the inner holder. Context access, surface
 * creation, making a surface current and surface-pointer reads go to the EglSurface and EGL calls,
 * with the store supplying the config handle, creation flags and native surface. SetNativeHandle
 * and SetStore must be called before those methods, or they hit null references.
 */
using System;

/// <summary>
/// Wraps a native handle holder together with the EGL surface used to render into it.
/// </summary>
internal sealed class SessionWrapper : IDeviceContext, ISurfaceHost, INativeHandleHolder, IDisposable
{
    private const int ShareHandleAttribute = 0x3200;

    private bool m_disposed;
    private readonly INativeHandleHolder m_inner;
    private ResolverBase m_store;
    private EglSurface m_nativeHandle;

    public SessionWrapper(INativeHandleHolder inner)
    {
        m_inner = inner;
    }

    public INativeHandleHolder GetInner()
    {
        return m_inner;
    }

    public INativeHandleHolder GetHandle2()
    {
        return GetNativeHandle();
    }

    public IntPtr GetInnerPointer()
    {
        // Only a NativeHandleHolder exposes a display handle; any other inner holder gives
        // IntPtr.Zero.
        var source = GetInner() as NativeHandleHolder;
        if (source == null)
        {
            return IntPtr.Zero;
        }

        return source.GetDisplayHandle();
    }

    public ResolverBase GetStore()
    {
        return m_store;
    }

    public void SetStore(ResolverBase store)
    {
        m_store = store;
    }

    public EglSurface GetNativeHandle()
    {
        return m_nativeHandle;
    }

    public void SetNativeHandle(EglSurface nativeHandle)
    {
        m_nativeHandle = nativeHandle;
    }

    public IntPtr GetBaseAddress()
    {
        return GetNativeHandle().GetContext();
    }

    public IntPtr GetSurface()
    {
        return GetNativeHandle().GetSurface();
    }

    public void Dispose()
    {
        DisposeCore(false);
    }

    public IntPtr GetHandle()
    {
        return GetInner().GetHandle();
    }

    private void DisposeCore(bool keepInner)
    {
        if (m_disposed)
        {
            return;
        }

        // Dispose passes false, so the first call disposes the inner holder; the flag makes
        // repeated calls do nothing.
        if (!keepInner)
        {
            GetInner().Dispose();
        }

        m_disposed = true;
        GC.SuppressFinalize(this);
    }

    public IntPtr ReadDefault()
    {
        return ReadAt(GetSurface());
    }

    public IntPtr ComputeOffset(int width, int height)
    {
        EglSurface surface = GetNativeHandle();
        IntPtr? config = GetStore().GetInfo().GetHandle();
        IntPtr result;
        // Creates a width-by-height pbuffer surface from the store's config handle; a null handle
        // makes .Value throw InvalidOperationException.
        surface.CreatePbufferSurface(config.Value, width, height, out result);
        return result;
    }

    public void ReleaseSurface(ref IntPtr surface)
    {
        GetNativeHandle().ReleaseSurface(ref surface);
    }

    public void MakeCurrent(IntPtr surface)
    {
        // The given surface serves as both the draw and the read surface.
        EglNative.eglMakeCurrent(GetBaseAddress(), surface, surface, GetStore().GetNativeSurface());
    }

    public IntPtr ReadAt(IntPtr surface)
    {
        // Surface pointers are read only when the store's creation flags include SharedSurface or
        // SharedTexture; otherwise the result is IntPtr.Zero.
        if (!SupportsSurfaceSharing())
        {
            return IntPtr.Zero;
        }

        return QuerySurfacePointer(surface, ShareHandleAttribute);
    }

    private IntPtr QuerySurfacePointer(IntPtr surface, int attribute)
    {
        IntPtr pointer;
        // A failed query yields IntPtr.Zero instead of the out value.
        if (!EglNative.eglQuerySurfacePointerANGLE(GetBaseAddress(), surface, attribute, out pointer))
        {
            return IntPtr.Zero;
        }

        return pointer;
    }

    private bool SupportsSurfaceSharing()
    {
        return (GetStore().GetCreationFlags() & (CommandOptions.SharedSurface | CommandOptions.SharedTexture)) != 0;
    }
}
