using System;

internal partial class EglSurface : INativeHandleHolder, IDisposable {
    private IntPtr _surface;

    private bool _disposed;

    private IntPtr _handle;

    private IntPtr _eglDisplay;

    public EglSurface(IntPtr display, IntPtr window, IntPtr renderTargetContext = default) {
        SetDisplay(display);
        SetSurface(renderTargetContext);

        // Without a window, the default display from eglGetDisplay is used as the display handle.
        if (window == IntPtr.Zero) {
            window = EglNative.eglGetDisplay(IntPtr.Zero);
        }
        SetContext(window);

        // eglInitialize must succeed before any surface can be created on this display. The
        // version numbers it returns are not used.
        if (!EglNative.eglInitialize(GetContext(), out int major, out int minor)) {
            throw new EglException(string.Format(StringResolver.ResolveString(-1973081910), EglNative.eglGetError()));
        }
    }

    public IntPtr GetHandle() {
        return _handle;
    }

    public void SetDisplay(IntPtr value) {
        _handle = value;
    }

    /// <summary>
    /// Returns a System.IntPtr that contains the handle to the EGL display for this surface.
    /// </summary>
    public IntPtr GetContext() {
        return _eglDisplay;
    }

    private void SetContext(IntPtr value) {
        _eglDisplay = value;
    }

    /// <summary>
    /// Returns a System.IntPtr that contains the handle to the EGL surface.
    /// </summary>
    public IntPtr GetSurface() {
        return _surface;
    }

    private void SetSurface(IntPtr value) {
        _surface = value;
    }

    /// <summary>
    /// Creates a new window surface for the native handle.
    /// </summary>
    /// <param name="config">The EGL config to use.</param>
    public void CreateWindowSurface(IntPtr config) {
        // The handle stored through SetDisplay is the native window passed to EGL.
        SetSurface(EglNative.eglCreateWindowSurface(GetContext(), config, GetHandle(), IntPtr.Zero));
        if (GetSurface() == IntPtr.Zero) {
            throw new EglException(string.Format(StringResolver.ResolveString(-1973081871), EglNative.eglGetError()));
        }
    }

    /// <summary>
    /// Creates a new pbuffer surface.
    /// </summary>
    /// <param name="config">The EGL config to use.</param>
    public void CreatePbufferSurface(IntPtr config) {
        // The attribute list holds only the terminator value, so the pbuffer is requested with
        // default attributes.
        int[] attribs = new int[] { 12344 };

        SetSurface(EglNative.eglCreatePbufferSurface(GetContext(), config, attribs));
        if (GetSurface() == IntPtr.Zero) {
            throw new EglException(string.Format(StringResolver.ResolveString(-1973081943), EglNative.eglGetError()));
        }
    }

    /// <summary>
    /// Creates a pbuffer surface of the given size and hands it out; the stored surface is left
    /// as it is unless the caller passes it.
    /// </summary>
    public void CreatePbufferSurface(IntPtr config, int width, int height, out IntPtr surface) {
        int[] attribs = new int[] { 0x3057, width, 0x3056, height, 12344 };
        surface = EglNative.eglCreatePbufferSurface(GetContext(), config, attribs);
        if (surface == IntPtr.Zero) {
            throw new EglException(string.Format(StringResolver.ResolveString(-1973081943), EglNative.eglGetError()));
        }
    }

    public void RecreateSurface(IntPtr config, int width, int height) {
        if (_surface != IntPtr.Zero) {
            ReleaseSurface();
        }

        CreatePbufferSurface(config, width, height, out _surface);
    }

    /// <summary>
    /// Destroys the EGL surface.
    /// </summary>
    public void ReleaseSurface() {
        ReleaseSurface(ref _surface);
    }

    /// <summary>
    /// Destroys the given EGL surface.
    /// </summary>
    /// <param name="surface">A System.IntPtr that contains the handle to the surface to be destroyed.</param>
    public void ReleaseSurface(ref IntPtr surface) {
        if (surface == IntPtr.Zero) {
            return;
        }

        // If this surface is current, it is unbound from the current context before being
        // destroyed, so EGL is never left pointing at a destroyed surface.
        if ((IntPtr)EglNative.eglGetCurrentSurface(12377) == GetSurface()) {
            EglNative.eglMakeCurrent(GetContext(), IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        }

        // The passed handle is cleared only when destruction succeeds. On failure, the stored
        // surface field is cleared instead.
        if (EglNative.eglDestroySurface(GetContext(), surface)) {
            surface = IntPtr.Zero;
        }
        else {
            SetSurface(IntPtr.Zero);
        }
    }

    /// <summary>
    /// Terminates the EGL display.
    /// </summary>
    public void DestroyContext() {
        // The display is terminated at most once, because the handle is zeroed afterwards and
        // repeated calls do nothing.
        if (GetContext() != IntPtr.Zero) {
            EglNative.eglTerminate(GetContext());
            SetContext(IntPtr.Zero);
        }
    }

    /// <summary>
    /// Releases the surface.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing) {
        // Only the surface is released. The display is left to DestroyContext, and repeated
        // Dispose calls do nothing.
        if (!this._disposed) {
            if (disposing) {
                ReleaseSurface();
                this._disposed = true;
            }
        }
    }
}

internal sealed partial class HeaderFilter : ICommandRunner {
    private readonly RenderSession _session;

    public HeaderFilter(RenderSession session) {
        _session = session;
    }

    private sealed class HeaderMatcher {
        public string ExpectedValue;

        internal bool Matches(LinkElement b) {
            // Only links whose relation matches the resolved string, ignoring case, are compared.
            // The URL comparison itself is ordinal and case-sensitive.
            if (b.Relation.Equals(StringResolver.ResolveString(-1973318694), StringComparison.OrdinalIgnoreCase)) {
                return b.Url.Equals(this.ExpectedValue);
            }

            return false;
        }
    }
}
