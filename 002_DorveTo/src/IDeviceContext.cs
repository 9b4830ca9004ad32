using System;

/// <summary>
/// A window that renders through an EGL surface: the platform factory attaches the surface and the
/// context made for it, and the context reads the surface back when it is made current.
/// </summary>
internal interface IDeviceContext : INativeHandleHolder
{
    IntPtr GetInnerPointer();

    EglSurface GetNativeHandle();

    void SetNativeHandle(EglSurface surface);

    void SetStore(ResolverBase store);
}
