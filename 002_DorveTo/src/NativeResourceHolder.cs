/*
 * Loads two native libraries when the object is built and resolves function addresses from one of
 * them, chosen by the requested API flags. Both libraries are freed on dispose. Field initializers
 * run before the base constructor, so both handles are already set by the time the base class
 * runs.
 */
using System;

internal sealed class NativeResourceHolder : ResolverBase
{
    private IntPtr _baseLibrary = NativeDisplay.LoadLibrary(StringResolver.ResolveString(-1973078245));
    private IntPtr _extensionLibrary = NativeDisplay.LoadLibrary(StringResolver.ResolveString(-1973078218));

    public NativeResourceHolder(AssemblyInfo info, EglSurface surface, IBinding binding, int width, int height, CommandOptions options)
        : base(info, surface, binding, width, height, options)
    {
    }

    public NativeResourceHolder(NativeHandle4 handle, EglSurface surface, IBinding binding, int width, int height, CommandOptions options)
        : base(handle, surface, binding, width, height, options)
    {
    }

    protected override IntPtr ResolveAddress(IntPtr name, ResolveFlags flags)
    {
        // ES2 or ES3 requests use the extension library when it loaded. If only the extension
        // library failed, the request falls through to the check below and still resolves only
        // when the OpenGLES flag is set too.
        if ((flags & (ResolveFlags.OpenGLES2 | ResolveFlags.OpenGLES3)) != 0 && _extensionLibrary != IntPtr.Zero)
        {
            return NativeDisplay.GetProcAddress(_extensionLibrary, name);
        }

        if ((flags & ResolveFlags.OpenGLES) != 0 && _baseLibrary != IntPtr.Zero)
        {
            return NativeDisplay.GetProcAddress(_baseLibrary, name);
        }

        // Zero is returned when no matching flag is set or when the matching library handle is
        // zero.
        return IntPtr.Zero;
    }

    protected override void Dispose2(bool disposing)
    {
        if (_baseLibrary != IntPtr.Zero)
        {
            NativeDisplay.FreeLibrary(_baseLibrary);
        }

        if (_extensionLibrary != IntPtr.Zero)
        {
            NativeDisplay.FreeLibrary(_extensionLibrary);
        }

        // Zeroing both handles means a second Dispose2 call skips FreeLibrary for both of them.
        _baseLibrary = _extensionLibrary = IntPtr.Zero;
        base.Dispose2(disposing);
    }
}
