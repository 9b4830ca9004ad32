/*
 * Declares P/Invoke bindings for the EGL API exported by libEGL.dll, a helper that turns a failed
 * context creation into an exception, and a probe for whether the library can be loaded at all.
 * Every EGL handle kind (display, config, surface, context, native window) is aliased to IntPtr,
 * so the compiler accepts any of them where another is expected and callers must keep them apart.
 * EGL's usual order applies: get and initialize a display, choose a config, create a surface and a
 * context, make them current, then draw and swap. Failures show up as a false or zero result, and
 * eglGetError on the same thread gives the reason. NativeMemoryHandle separately owns an unmanaged
 * block freed with LocalFree and reads structs out of it by byte offset.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
#pragma warning disable 1591

using Microsoft.Win32.SafeHandles;

using EGLNativeDisplayType = System.IntPtr;
using EGLNativePixmapType = System.IntPtr;
using EGLNativeWindowType = System.IntPtr;

using EGLint = System.Int32;
using EGLContext = System.IntPtr;
using EGLSurface = System.IntPtr;
using EGLDisplay = System.IntPtr;
using EGLConfig = System.IntPtr;
using EGLClientBuffer = System.IntPtr;

internal static class EglNative
{
    /// <summary>
    /// ANGLE extension query: writes a pointer-sized value for the given surface attribute into
    /// value, and the bool result is EGL's success flag.
    /// </summary>
    [DllImport("libEGL.dll")]
    public static extern bool eglQuerySurfacePointerANGLE(IntPtr display, IntPtr surface, EGLint attribute, out IntPtr value);

    [DllImport("libEGL.dll")]
    public static extern IntPtr eglGetPlatformDisplayEXT(EGLint platform, IntPtr native_display, EGLint[] attrib_list);

    /// <summary>
    /// Returns the error of the most recent EGL call on the calling thread and resets it, so it
    /// must be read right after the call that failed.
    /// </summary>
    [DllImport("libEGL.dll")]
    public static extern EglError eglGetError();

    [DllImport("libEGL.dll")]
    public static extern EGLDisplay eglGetDisplay(EGLNativeDisplayType display_id);

    [DllImport("libEGL.dll")]
    public static extern bool eglInitialize(EGLDisplay dpy, out EGLint major, out EGLint minor);

    [DllImport("libEGL.dll")]
    public static extern bool eglTerminate(EGLDisplay dpy);

    /// <summary>
    /// The returned pointer refers to a NUL-terminated string owned by the EGL implementation;
    /// callers copy it out and never free it.
    /// </summary>
    [DllImport("libEGL.dll")]
    public static extern IntPtr eglQueryString(EGLDisplay dpy, EGLint name);

    /// <summary>
    /// Under EGL, a null configs array makes num_config report the total number of configs, which
    /// can size the array for a second call.
    /// </summary>
    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglGetConfigs(EGLDisplay dpy, EGLConfig[] configs, EGLint config_size, out EGLint num_config);

    /// <summary>
    /// [In, Out] makes the config handles EGL writes land in the caller's array. config_size must
    /// not exceed configs.Length, num_config tells how many entries were filled, and attrib_list is
    /// an EGL_NONE-terminated list of attribute/value pairs.
    /// </summary>
    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglChooseConfig(EGLDisplay dpy, EGLint[] attrib_list, [In, Out] EGLConfig[] configs, EGLint config_size, out EGLint num_config);

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglGetConfigAttrib(EGLDisplay dpy, EGLConfig config, EGLint attribute, out EGLint value);

    /// <summary>
    /// This overload takes the attribute list as a raw pointer: pass IntPtr.Zero for no attributes,
    /// or a pointer to an EGL_NONE-terminated list that stays pinned for the call.
    /// </summary>
    [DllImport("libEGL.dll")]
    public static extern EGLSurface eglCreateWindowSurface(EGLDisplay dpy, EGLConfig config, EGLNativeWindowType win, IntPtr attrib_list);

    [DllImport("libEGL.dll")]
    public static extern EGLSurface eglCreatePbufferSurface(EGLDisplay dpy, EGLConfig config, EGLint[] attrib_list);

    [DllImport("libEGL.dll")]
    public static extern EGLSurface eglCreatePixmapSurface(EGLDisplay dpy, EGLConfig config, EGLNativePixmapType pixmap, EGLint[] attrib_list);

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglDestroySurface(EGLDisplay dpy, EGLSurface surface);

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglQuerySurface(EGLDisplay dpy, EGLSurface surface, EGLint attribute, out EGLint value);

    /// <summary>
    /// The bound API is per thread in EGL, so it must be set on the same thread that later creates
    /// the context and makes it current.
    /// </summary>
    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglBindAPI(EglApi api);

    [DllImport("libEGL.dll")]
    public static extern EGLint eglQueryAPI();

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglWaitClient();

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglReleaseThread();

    [DllImport("libEGL.dll")]
    public static extern EGLSurface eglCreatePbufferFromClientBuffer(EGLDisplay dpy, EGLint buftype, EGLClientBuffer buffer, EGLConfig config, EGLint[] attrib_list);

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglSurfaceAttrib(EGLDisplay dpy, EGLSurface surface, EGLint attribute, EGLint value);

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglBindTexImage(EGLDisplay dpy, EGLSurface surface, EGLint buffer);

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglReleaseTexImage(EGLDisplay dpy, EGLSurface surface, EGLint buffer);

    /// <summary>
    /// Applies to the window surface of the context current on the calling thread, so
    /// eglMakeCurrent has to succeed first.
    /// </summary>
    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglSwapInterval(EGLDisplay dpy, EGLint interval);

    /// <summary>
    /// Kept private under another managed name so callers go through CreateContextOrThrow, which
    /// checks the result.
    /// </summary>
    [DllImport("libEGL.dll", EntryPoint = "eglCreateContext")]
    private static extern EGLContext eglCreateContext_(EGLDisplay dpy, EGLConfig config, EGLContext share_context, EGLint[] attrib_list);

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglDestroyContext(EGLDisplay dpy, EGLContext ctx);

    /// <summary>
    /// Binds the context and surfaces to the calling thread; passing zero for both surfaces and the
    /// context releases whatever is current.
    /// </summary>
    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglMakeCurrent(EGLDisplay dpy, EGLSurface draw, EGLSurface read, EGLContext ctx);

    [DllImport("libEGL.dll")]
    public static extern EGLContext eglGetCurrentContext();

    [DllImport("libEGL.dll")]
    public static extern EGLSurface eglGetCurrentSurface(EGLint readdraw);

    [DllImport("libEGL.dll")]
    public static extern EGLDisplay eglGetCurrentDisplay();

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglQueryContext(EGLDisplay dpy, EGLContext ctx, EGLint attribute, out EGLint value);

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglWaitGL();

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglWaitNative(EGLint engine);

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglSwapBuffers(EGLDisplay dpy, EGLSurface surface);

    [DllImport("libEGL.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool eglCopyBuffers(EGLDisplay dpy, EGLSurface surface, EGLNativePixmapType target);

    /// <summary>
    /// The string overload marshals name with the default ANSI conversion, while the IntPtr
    /// overload takes a NUL-terminated name the caller already holds. A zero result means the
    /// function is not available.
    /// </summary>
    [DllImport("libEGL.dll")]
    public static extern IntPtr eglGetProcAddress(string name);

    [DllImport("libEGL.dll")]
    public static extern IntPtr eglGetProcAddress(IntPtr name);

    /// <summary>
    /// share_context may be zero for an unshared context. A zero return is EGL's failure value, and
    /// the error is read immediately because any later EGL call on this thread would replace it.
    /// </summary>
    public static IntPtr CreateContextOrThrow(EGLDisplay dpy, EGLConfig config, EGLContext share_context, EGLint[] attrib_list)
    {
        var context = eglCreateContext_(dpy, config, share_context, attrib_list);

        if (context == IntPtr.Zero)
        {
            throw new EglException($"Error calling eglCreateContext: {eglGetError()}");
        }

        return context;
    }

    /// <summary>
    /// Binds the same native entry point as eglGetPlatformDisplayEXT under a second managed name.
    /// </summary>
    [DllImport("libEGL.dll", EntryPoint = "eglGetPlatformDisplayEXT")]
    public static extern IntPtr eglGetPlatformDisplayEXT2(EGLint platform, IntPtr native_display, EGLint[] attrib_list);

    [DllImport("libEGL.dll")]
    public static extern EGLSurface eglCreatePlatformWindowSurfaceEXT(EGLDisplay dpy, EGLConfig config, IntPtr native_window, EGLint[] attrib_list);

    [DllImport("libEGL.dll")]
    public static extern EGLSurface eglCreatePlatformPixmapSurfaceEXT(EGLDisplay dpy, EGLConfig config, IntPtr native_pixmap, EGLint[] attrib_list);

    /// <summary>
    /// The first call into an extern method loads libEGL.dll and binds the entry point, and the
    /// runtime throws if either step fails. That exception, or any other, is caught and reported as
    /// false. eglGetCurrentContext serves as the probe because it needs no display and only reads
    /// thread state.
    /// </summary>
    public static bool IsEglAvailable()
    {
        try
        {
            eglGetCurrentContext();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static readonly IntPtr UnknownHandle = new IntPtr(-1);
    public static readonly IntPtr InvalidHandle = new IntPtr(-2);
    public static readonly IntPtr NullHandle = new IntPtr(-3);
}

internal sealed partial class NativeMemoryHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    /// <summary>
    /// Returns zero on success and the handle on failure, which is what ReleaseHandle tests.
    /// </summary>
    [DllImport("kernel32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    private static extern IntPtr LocalFree(IntPtr hMem);

    /// <summary>
    /// Copies a T out of the owned block at a byte offset. Nothing checks offset against the
    /// block's size, so callers must keep offset plus the size of T inside the allocation. The
    /// result is a managed copy and stays valid after the handle is released.
    /// </summary>
    internal unsafe T ReadStruct<T>(int offset) where T : struct
    {
        // DangerousAddRef sets this only once the reference is actually taken, so the finally
        // block releases only what was acquired.
        bool flag = false;
        // Marks the following try/finally as a constrained region so the release in finally runs
        // even under thread abort or low memory on .NET Framework.
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // Holding a reference stops a concurrent Dispose from freeing the block until
            // DangerousRelease runs.
            DangerousAddRef(ref flag);
            return (T)Marshal.PtrToStructure(new IntPtr((byte*)handle.ToPointer() + offset), typeof(T));
        }
        finally
        {
            if (flag)
            {
                DangerousRelease();
            }
        }
    }

    /// <summary>
    /// SafeHandle calls this once, when the last reference goes away; zero and -1 never reach it
    /// because the base class treats them as invalid.
    /// </summary>
    protected override bool ReleaseHandle()
    {
        return (LocalFree(handle) == IntPtr.Zero);
    }
}
