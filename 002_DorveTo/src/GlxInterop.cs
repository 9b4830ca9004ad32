/*
 * Wraps the GLX API from libGL.so.1 with direct P/Invoke declarations for context, visual and
 * drawable calls. It also keeps an entry point table that the NativeLoaderBase base class receives
 * through its addresses, buffer and indices fields. The table is static and shared by every
 * instance: a byte buffer of zero-terminated names, an offsets array that the constructor fills,
 * and an address array. HasExtension and the constructor walk the same buffer in the same way, so
 * the Nth name pairs with the Nth offset and the Nth address.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class GlxInterop : NativeLoaderBase
{
    /// <summary>
    /// Shared lock object returned by GetNativeObject; every instance returns the same one.
    /// </summary>
    private static readonly object s_syncRoot;
    private static readonly byte[] s_entryPointNames;
    private static readonly int[] s_entryPointNameOffsets;
    private static IntPtr[] s_entryPoints;

    [DllImport("libGL.so.1", EntryPoint = "glXIsDirect")]
    public static extern bool glXIsDirect(IntPtr dpy, IntPtr ctx);

    [DllImport("libGL.so.1", EntryPoint = "glXQueryDrawable")]
    public static extern GlxStatus glXQueryDrawable(IntPtr dpy, IntPtr draw, GlxAttribute attribute, out int value);

    [DllImport("libGL.so.1", EntryPoint = "glXQueryExtension")]
    public static extern bool glXQueryExtension(IntPtr dpy, out int errorBase, out int eventBase);

    [DllImport("libGL.so.1", EntryPoint = "glXQueryExtensionsString")]
    private static extern IntPtr glXQueryExtensionsString(IntPtr dpy, int screen);

    [DllImport("libGL.so.1", EntryPoint = "glXQueryVersion")]
    public static extern bool glXQueryVersion(IntPtr dpy, out int major, out int minor);

    [DllImport("libGL.so.1", EntryPoint = "glXCreateContext")]
    public static extern IntPtr glXCreateContext(IntPtr dpy, IntPtr vis, IntPtr shareList, bool direct);

    /// <summary>
    /// Calls the same native glXCreateContext, but passes the visual as a ref StateSnapshot so the
    /// marshaler supplies its address.
    /// </summary>
    [DllImport("libGL.so.1", EntryPoint = "glXCreateContext")]
    public static extern IntPtr glXCreateContextWithDescriptor(IntPtr dpy, ref StateSnapshot vis, IntPtr shareList, bool direct);

    [DllImport("libGL.so.1", EntryPoint = "glXDestroyContext")]
    public static extern void glXDestroyContext(IntPtr dpy, IntPtr ctx);

    [DllImport("libGL.so.1", EntryPoint = "glXGetCurrentContext")]
    public static extern IntPtr glXGetCurrentContext();

    [DllImport("libGL.so.1", EntryPoint = "glXMakeCurrent")]
    public static extern bool glXMakeCurrent(IntPtr dpy, IntPtr drawable, IntPtr ctx);

    [DllImport("libGL.so.1", EntryPoint = "glXSwapBuffers")]
    public static extern void glXSwapBuffers(IntPtr dpy, IntPtr drawable);

    [DllImport("libGL.so.1", EntryPoint = "glXGetProcAddress")]
    public static extern IntPtr glXGetProcAddress([MarshalAs(UnmanagedType.LPTStr)] string nameZ);

    /// <summary>
    /// Calls the same native function as glXGetProcAddress, but takes an already marshaled,
    /// zero-terminated name pointer instead of a managed string.
    /// </summary>
    [DllImport("libGL.so.1", EntryPoint = "glXGetProcAddress")]
    public static extern IntPtr glXGetProcAddressPointer(IntPtr nameDoNotUse);

    [DllImport("libGL.so.1", EntryPoint = "glXGetConfig")]
    public static extern int glXGetConfig(IntPtr dpy, ref StateSnapshot vis, GlxAttribute attribute, out int value);

    [DllImport("libGL.so.1", EntryPoint = "glXChooseVisual")]
    public static extern IntPtr glXChooseVisual(IntPtr dpy, int screen, IntPtr attribList);

    /// <summary>
    /// The ref int is passed as the address of the first attribute, and GLX reads on from there to
    /// the terminating None. It must therefore be the first element of such a list.
    /// </summary>
    [DllImport("libGL.so.1", EntryPoint = "glXChooseVisual")]
    public static extern IntPtr glXChooseVisualByRef(IntPtr dpy, int screen, ref int attribList);

    [DllImport("libGL.so.1", EntryPoint = "glXChooseFBConfig")]
    public static extern unsafe IntPtr* glXChooseFBConfig(IntPtr dpy, int screen, int[] attribList, out int nitems);

    [DllImport("libGL.so.1", EntryPoint = "glXGetVisualFromFBConfig")]
    public static extern IntPtr glXGetVisualFromFBConfig(IntPtr dpy, IntPtr config);

    internal GlxInterop()
    {
        addresses = s_entryPoints;
        buffer = s_entryPointNames;
        indices = s_entryPointNameOffsets;

        // Records where each zero-terminated name begins. For a buffer holding "ab\0c\0", the
        // offsets become 0 and 3, and bytes after the last zero get no entry.
        int nameStart = 0;
        int nameIndex = 0;
        for (int position = 0; position < s_entryPointNames.Length; position++)
        {
            if (s_entryPointNames[position] != 0)
                continue;

            s_entryPointNameOffsets[nameIndex] = nameStart;
            nameIndex++;
            nameStart = position + 1;
        }
    }

    protected override object GetNativeObject()
    {
        return s_syncRoot;
    }

    /// <summary>
    /// Returns the entry point address that glXGetProcAddressARB resolves for name, not a pointer
    /// to string data.
    /// </summary>
    protected override IntPtr ToNativeString(string name)
    {
        return ProcAddressNative.GetProcAddressArb(name);
    }

    /// <summary>
    /// The entry point table is static and shared, so an instance has nothing native of its own
    /// to release.
    /// </summary>
    internal override void DisposeNative()
    {
    }

    internal static bool HasExtension(string extension)
    {
        int nameStart = 0;
        int index = 0;
        for (int position = 0; position < s_entryPointNames.Length; position++)
        {
            if (s_entryPointNames[position] != 0)
                continue;

            // On a match, returns whether that name's address is loaded. The first match wins, and
            // a name not in the buffer gives false.
            if (System.Text.Encoding.ASCII.GetString(s_entryPointNames, nameStart, position - nameStart) == extension)
                return s_entryPoints[index] != IntPtr.Zero;

            index++;
            nameStart = position + 1;
        }

        return false;
    }

    public static string GetExtensionsString(IntPtr dpy, int screen)
    {
        // PtrToStringAnsi returns null when GLX returns a null pointer.
        return Marshal.PtrToStringAnsi(glXQueryExtensionsString(dpy, screen));
    }

    public static void DestroyContext(IntPtr dpy, NativeHandle4 ctx)
    {
        glXDestroyContext(dpy, ctx.GetHandle());
    }

    public static bool MakeCurrent(IntPtr dpy, IntPtr drawable, NativeHandle4 ctx)
    {
        return glXMakeCurrent(dpy, drawable, ctx.GetHandle());
    }

    public sealed class ProcAddressNative
    {
        [DllImport("libGL.so.1", EntryPoint = "glXGetProcAddressARB")]
        public static extern IntPtr GetProcAddressArb([MarshalAs(UnmanagedType.LPTStr)] string procName);

        [DllImport("libGL.so.1", EntryPoint = "glXGetProcAddressARB")]
        public static extern IntPtr GetProcAddressArbPointer(IntPtr procName);
    }
}
