using System;

/// <summary>
/// Owns one native object created by an alloc then init message pair. Dispose sends a single
/// message to it the first time only, so a second Dispose sends nothing.
/// </summary>
internal sealed class NativeHandle3 : IDisposable
{
    private readonly IntPtr handle;
    private bool disposed;
    public NativeHandle3()
    {
        var inter = NativeInvoker.SendMessage(ModuleLoader.ClassHandle, ObjcSelectors.AllocSelector);
        handle = NativeInvoker.SendMessage(inter, ObjcSelectors.InitSelector);
    }
    public void Dispose()
    {
        // A zero handle means init returned nothing, so no message is sent.
        if (handle != IntPtr.Zero && !disposed)
        {
            disposed = true;
            NativeInvoker.SendVoidMessage(handle, ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973085764)));
        }
    }
}
