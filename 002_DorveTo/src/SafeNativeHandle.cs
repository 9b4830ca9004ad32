using System;
using System.Collections.Generic;

internal sealed partial class SafeNativeHandle : INativeSession
{
    private IHandleHost window;
    private IntPtr shareContext;
    /// <summary>
    /// The class handle and selectors below are resolved once by the static constructor and shared
    /// by every instance.
    /// </summary>
    private static readonly IntPtr contextClass;
    private static readonly IntPtr currentContextSelector;
    private static readonly IntPtr closeSelector;
    private static readonly IntPtr activateSelector;
    private static readonly IntPtr destroySelector;
    /// <summary>
    /// Resolve treats a zero library handle as an absent library and skips it.
    /// </summary>
    private static readonly IntPtr primaryLibrary;
    private static readonly IntPtr fallbackLibrary;

    static SafeNativeHandle()
    {
        contextClass = ModuleLoader.GetClass(StringResolver.ResolveString(-1973202431));
        currentContextSelector = ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973202405));
        closeSelector = ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973202380));
        activateSelector = ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973201982));
        destroySelector = ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973201957));
        primaryLibrary = LibraryLoader.AddImage(StringResolver.ResolveString(-1973201940), NativeAtomType.ReturnOnError);
        fallbackLibrary = LibraryLoader.AddImage(StringResolver.ResolveString(-1973202011), NativeAtomType.ReturnOnError);
        NativeInvoker.Initialize();
    }

    /// <summary>
    /// Creates a new native context for the host. The share handle comes from another
    /// SafeNativeHandle's key or from a Factories snapshot; for any other sharedContext, including
    /// null, it stays IntPtr.Zero and is passed that way to Create.
    /// </summary>
    public SafeNativeHandle(AssemblyInfo mode, INativeHandleHolder holder, IBinding sharedContext, int major, int minor)
    {
        // The cast throws InvalidCastException when holder does not implement IHandleHost.
        window = (IHandleHost)holder;
        object shared = sharedContext;
        if (shared is SafeNativeHandle sharedSession)
        {
            shareContext = sharedSession.key.GetHandle();
        }
        if (shared is Factories)
        {
            NativeHandle4 sharedHandle = (shared as IHandleResolver).GetSnapshot();
            shareContext = sharedHandle.GetHandle();
        }
        Create(mode, window, shareContext, major, minor, true);
    }

    /// <summary>
    /// Wraps a context that already exists instead of creating one, so Create does not run here and
    /// no pixel format is chosen or described; a zero handle or a null holder is rejected first.
    /// </summary>
    public SafeNativeHandle(NativeHandle4 handle, INativeHandleHolder holder, IBinding sharedContext, int major, int minor)
    {
        if (handle == NativeHandle4.Zero)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973202088));
        }
        if (holder == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973202067));
        }
        key = handle;
        window = (IHandleHost)holder;
    }

    private void AddAttribute(List<ListItem2> attributes, ListItem2 attribute)
    {
        attributes.Add(attribute);
    }

    /// <summary>
    /// Valued attributes take two slots, the attribute and then its integer value, while the
    /// overload above adds a flag in one slot.
    /// </summary>
    private void AddAttribute(List<ListItem2> attributes, ListItem2 attribute, int value)
    {
        attributes.Add(attribute);
        attributes.Add((ListItem2)value);
    }

    /// <summary>
    /// Order matters: the context must exist before it is attached to the host's view, and the key
    /// must be set before DescribeMode and OnChanged, which read it.
    /// </summary>
    private void Create(AssemblyInfo mode, IHandleHost host, IntPtr shared, int major, int minor, bool direct)
    {
        // A null format is checked before allocation so no context object is allocated for a mode
        // the system cannot serve.
        IntPtr pixelFormat = SelectPixelFormat(mode, major, minor);
        if (pixelFormat == IntPtr.Zero)
        {
            throw new NativeException(string.Format(StringResolver.ResolveString(-1973202064), mode));
        }
        // Allocation and initialization are two messages; the initializer receives the chosen
        // format and the share handle, and a zero result means the system refused them.
        IntPtr context = NativeInvoker.SendIntPtr(contextClass, ObjcSelectors.AllocSelector);
        context = NativeInvoker.SendIntPtr(context, ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973202116)), pixelFormat, shared);
        if (context == IntPtr.Zero)
        {
            throw new NativeException(string.Format(StringResolver.ResolveString(-1973201701), mode));
        }
        NativeInvoker.Send(pixelFormat, ObjcSelectors.SelectorHandle5);
        NativeInvoker.Send(context, ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973201791)), host.GetHandle());
        NativeInvoker.Send(host.GetHandle(), ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973201776)), true);
        key = new NativeHandle4(context);
        info = DescribeMode(context);
        OnChanged(host);
    }

    /// <summary>
    /// Asks Cocoa for a pixel format matching the mode (color, depth, stencil, samples, accum,
    /// buffers, stereo), a core profile for GL 3 and up, and hardware acceleration where the
    /// system offers it; IntPtr.Zero when none matches.
    /// </summary>
    private unsafe IntPtr SelectPixelFormat(AssemblyInfo mode, int major, int minor)
    {
        List<ListItem2> attributes = new List<ListItem2>();
        // For example, GL 3.3 with color 32, depth 24, stencil 8, four samples and two buffers
        // yields OpenGLProfile 0x3200, ColorSize 32, DepthSize 24, StencilSize 8, SampleBuffers 1,
        // Samples 4, DoubleBuffer, then Accelerated when supported and the closing 0.
        if (major >= 3)
        {
            AddAttribute(attributes, ListItem2.OpenGLProfile, 0x3200);
        }
        if ((int)mode.GetColor() > 0)
        {
            AddAttribute(attributes, ListItem2.ColorSize, (int)mode.GetColor());
        }
        if (mode.GetDepth() > 0)
        {
            AddAttribute(attributes, ListItem2.DepthSize, mode.GetDepth());
        }
        if (mode.GetStencil() > 0)
        {
            AddAttribute(attributes, ListItem2.StencilSize, mode.GetStencil());
        }
        // A sample count of 0 or 1 adds no multisample attributes.
        if (mode.GetSamples() > 1)
        {
            AddAttribute(attributes, ListItem2.SampleBuffers, 1);
            AddAttribute(attributes, ListItem2.Samples, mode.GetSamples());
        }
        if ((int)mode.GetAccumulator() > 0)
        {
            AddAttribute(attributes, ListItem2.AccumSize, (int)mode.GetAccumulator());
        }
        if (mode.GetBuffers() > 1)
        {
            AddAttribute(attributes, ListItem2.DoubleBuffer);
        }
        if (mode.GetStereo())
        {
            AddAttribute(attributes, ListItem2.Stereo);
        }
        if (SupportsPixelFormatAttribute())
        {
            AddAttribute(attributes, ListItem2.Accelerated);
        }
        // The zero entry ends the list; the native initializer reads attributes until it meets it.
        attributes.Add((ListItem2)0);
        ListItem2[] list = attributes.ToArray();
        IntPtr formatClass = ModuleLoader.GetClass("NSOpenGLPixelFormat");
        IntPtr format = NativeInvoker.SendIntPtr(formatClass, ObjcSelectors.AllocSelector);
        // fixed pins the array so the garbage collector cannot move it while the native
        // initializer reads through the pointer.
        fixed (ListItem2* pointer = list)
        {
            return NativeInvoker.SendIntPtr(format, ObjcSelectors.RegisterSelector("initWithAttributes:"), (IntPtr)pointer);
        }
    }

    private bool SupportsPixelFormatAttribute()
    {
        IntPtr pixelFormat = IntPtr.Zero;
        int count = 0;
        // Asks for a format with a one-entry attribute list closed by 0; the format is only a
        // probe, so it is destroyed at once and just its presence is returned.
        XlibInterop.ChoosePixelFormat(new int[] { 73, 0 }, ref pixelFormat, ref count);
        if (pixelFormat != IntPtr.Zero)
        {
            XlibInterop.DestroyPixelFormat(pixelFormat);
        }
        return pixelFormat != IntPtr.Zero;
    }

    private AssemblyInfo DescribeMode(IntPtr context)
    {
        // Reads back the attributes the created context actually got, which can differ from the
        // requested mode; every query passes 0 as its second argument.
        IntPtr nativeContext = NativeInvoker.SendIntPtr(context, ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973201805)));
        IntPtr pixelFormat = XlibInterop.GetPixelFormat(nativeContext);
        int colorSize;
        XlibInterop.DescribePixelFormat(pixelFormat, 0, XlibInterop.WindowAttributeKind.ColorSize, out colorSize);
        int depthSize;
        XlibInterop.DescribePixelFormat(pixelFormat, 0, XlibInterop.WindowAttributeKind.DepthSize, out depthSize);
        int stencilSize;
        XlibInterop.DescribePixelFormat(pixelFormat, 0, XlibInterop.WindowAttributeKind.StencilSize, out stencilSize);
        int samples;
        XlibInterop.DescribePixelFormat(pixelFormat, 0, XlibInterop.WindowAttributeKind.Samples, out samples);
        int accumSize;
        XlibInterop.DescribePixelFormat(pixelFormat, 0, XlibInterop.WindowAttributeKind.AccumSize, out accumSize);
        bool doubleBuffer;
        XlibInterop.DescribePixelFormat(pixelFormat, 0, XlibInterop.PropertyAttributeKind.DoubleBuffer, out doubleBuffer);
        bool stereo;
        XlibInterop.DescribePixelFormat(pixelFormat, 0, XlibInterop.PropertyAttributeKind.Stereo, out stereo);
        // Double buffering maps to a buffer count of 2, otherwise 1; the first argument is always
        // a zero pointer.
        return new AssemblyInfo(new IntPtr?(IntPtr.Zero), (ColorChannels)colorSize, depthSize, stencilSize, samples, (ColorChannels)accumSize, doubleBuffer ? 2 : 1, stereo);
    }

    public override void Reset3()
    {
        NativeInvoker.Send(key.GetHandle(), closeSelector);
    }

    public override void Attach(INativeHandleHolder holder)
    {
        NativeInvoker.Send(key.GetHandle(), activateSelector);
    }

    /// <summary>
    /// True only when the class reports this context's handle as its current one.
    /// </summary>
    public override bool IsActive() => key.GetHandle() == GetOpenDisplayAddress();

    public static IntPtr GetOpenDisplayAddress()
    {
        return NativeInvoker.SendIntPtr(contextClass, currentContextSelector);
    }

    /// <summary>
    /// The native call receives the address of a local, which stays valid only for this synchronous
    /// call; GetIntValue reads its result back through the same kind of pointer.
    /// </summary>
    private unsafe void SetIntValue(int value, PropertyKind kind)
    {
        int* pointer = &value;
        NativeInvoker.Send(key.GetHandle(), ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973201905)), (IntPtr)pointer, (int)kind);
    }

    private unsafe int GetIntValue(PropertyKind kind)
    {
        int value;
        int* pointer = &value;
        NativeInvoker.Send(key.GetHandle(), ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973201887)), (IntPtr)pointer, (int)kind);
        return value;
    }

    public override int Count()
    {
        return GetIntValue(PropertyKind.SwapInterval);
    }

    public override void SetCount(int value)
    {
        // Negative intervals become 1, so -1 sets 1 while 0 is passed through unchanged.
        if (value < 0)
        {
            value = 1;
        }
        SetIntValue(value, PropertyKind.SwapInterval);
    }

    public override void OnChanged(INativeHandleHolder holder)
    {
        NativeInvoker.Send(key.GetHandle(), destroySelector);
    }

    protected override void Dispose2(bool disposing)
    {
        // Returns without marking anything when already disposed, when the handle is zero, or when
        // PlatformCheck rejects the platform; in the last case the handle is kept.
        if (IsDisposed() || key.GetHandle() == IntPtr.Zero)
        {
            return;
        }
        if (!PlatformCheck.IsSupported())
        {
            return;
        }
        using (new NativeHandle3())
        {
            // If this context is current, a class-level message is sent first, before the two
            // messages to the context itself.
            if (IsActive())
            {
                NativeInvoker.Send(contextClass, ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973201469)));
            }
            NativeInvoker.Send(key.GetHandle(), ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973201447)));
            NativeInvoker.Send(key.GetHandle(), ObjcSelectors.RegisterSelector(StringResolver.ResolveString(-1973201419)));
        }
        // The key is zeroed before SetDisposed so a second call returns at the first check.
        key = NativeHandle4.Zero;
        SetDisposed(true);
    }

    /// <summary>
    /// Resolves an exported symbol by prefixing the requested name with an underscore, so name foo
    /// is looked up as _foo, trying the primary library and then the fallback.
    /// </summary>
    public override unsafe IntPtr Resolve(IntPtr name)
    {
        // The name is copied onto the stack; name must point to a zero-terminated byte string, and
        // copying stops at its zero or once the counter reaches 128.
        byte* buffer = stackalloc byte[128];
        byte* target = buffer;
        byte* source = (byte*)name.ToPointer();
        int length = 0;
        *target++ = (byte)'_';
        while (*source != 0 && ++length < 128)
        {
            *target++ = *source++;
        }
        IntPtr address = IntPtr.Zero;
        IntPtr symbol = IntPtr.Zero;
        if (primaryLibrary != IntPtr.Zero)
        {
            symbol = LibraryLoader.LookupSymbol(primaryLibrary, new IntPtr(buffer), SymbolFlag.ReturnOnError);
        }
        // The fallback is searched only when the primary lookup found nothing or the primary
        // library is absent.
        if (symbol == IntPtr.Zero && fallbackLibrary != IntPtr.Zero)
        {
            symbol = LibraryLoader.LookupSymbol(fallbackLibrary, new IntPtr(buffer), SymbolFlag.ReturnOnError);
        }
        if (symbol != IntPtr.Zero)
        {
            address = LibraryLoader.AddressOfSymbol(symbol);
        }
        // IntPtr.Zero when neither library has the symbol.
        return address;
    }
}
