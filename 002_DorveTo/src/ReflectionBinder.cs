/*
 * Static helpers that bind delegates by reflection and build native handle holders. The binding
 * path finds a nested InternalFactory`1 type and a static Create method on a given type. It fills
 * the nested type's static fields with the delegates Create returns for each field's name and
 * type, then sets a static _resolver field to true. Other members toggle a static IsEnabled field
 * on a type found by name, pick a name-to-address lookup by platform, wrap handles, and step a
 * group of depth, stencil, sample and other settings down one at a time.
 */
using System;
using System.Diagnostics;
using System.Reflection;

internal static class ReflectionBinder
{
    /// <summary>
    /// Mirrors the last value written through SetEnabled and starts false.
    /// </summary>
    private static bool enabled;

    internal static bool IsEnabled()
    {
        return enabled;
    }

    /// <summary>
    /// The target's non-public static IsEnabled field is written only when the value changes, so
    /// repeating the same value does nothing.
    /// </summary>
    internal static void SetEnabled(bool value)
    {
        if (value && !enabled)
        {
            Type.GetType("Microsoft.Expression.Interactivity.DesignTime.PropertyInspectionFilter").GetField("IsEnabled", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
            enabled = true;
        }
        else if (!value && enabled)
        {
            Type.GetType("Microsoft.Expression.Interactivity.DesignTime.PropertyInspectionFilter").GetField("IsEnabled", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            enabled = false;
        }
    }

    /// <summary>
    /// Each field gets whatever Create returns, null included, and _resolver is set only after
    /// every field has been written.
    /// </summary>
    internal static void BindStaticFields(Type type)
    {
        int boundCount = 0;
        Type nestedType = type.GetNestedType("InternalFactory`1", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
        if (nestedType == null)
        {
            throw new InvalidOperationException("PresentationCore.dll has no compatible InternalFactory definition.");
        }
        FieldInfo[] fields = nestedType.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
        if (fields == null)
        {
            throw new InvalidOperationException("PresentationCore.dll has no compatible InternalFactory definition.");
        }
        MethodInfo method = type.GetMethod("Create", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
        if (method == null)
        {
            throw new InvalidOperationException(type.ToString() + " has no compatible GetFunctionPointer method.");
        }
        DelegateFactory factory = (DelegateFactory)Delegate.CreateDelegate(typeof(DelegateFactory), method);
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Reset();
        stopwatch.Start();
        foreach (FieldInfo field in fields)
        {
            Delegate bound = factory(field.Name, field.FieldType);
            if (bound != null)
            {
                boundCount++;
            }
            field.SetValue(null, bound);
        }
        FieldInfo resolverField = type.GetField("_resolver", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
        if (resolverField != null)
        {
            resolverField.SetValue(null, true);
        }
        stopwatch.Stop();
        stopwatch.Reset();
    }

    /// <summary>
    /// Returns false when the nested type or the field is missing. Otherwise it returns whether
    /// Create produced a non-null delegate, even when that delegate equaled the old one and nothing
    /// was written.
    /// </summary>
    internal static bool TryBindField(Type type, string fieldName)
    {
        Type nestedType = type.GetNestedType("InternalFactory`1", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
        if (nestedType == null)
            return false;
        MethodInfo method = type.GetMethod("Create",
            BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
        DelegateFactory factory =
            (DelegateFactory) Delegate.CreateDelegate(typeof(DelegateFactory), method);
        if (factory == null)
            return false;
        FieldInfo field = nestedType.GetField(fieldName,
            BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
        if (field == null)
            return false;
        // Delegate equality compares target and method list, so a fresh delegate for the same
        // static method counts as unchanged.
        Delegate previous = field.GetValue(null) as Delegate;
        Delegate bound = factory(field.Name, field.FieldType);
        // The field is rewritten, and _resolver set, only when the new delegate differs from the
        // old one.
        if (!Equals(previous, bound))
        {
            field.SetValue(null, bound);
            FieldInfo resolverField = type.GetField("_resolver",
                BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
            resolverField?.SetValue(null, true);
        }

        return bound != null;
    }

    /// <summary>
    /// Checks run in order and the first match wins, so the native API check takes precedence over
    /// the operating system checks. With no match, a resolver that yields IntPtr.Zero for every
    /// name is returned.
    /// </summary>
    internal static Factories.NameResolver SelectPlatformBinding()
    {
        if (ContextRegistrar.UsesNativeApi())
        {
            return new Factories.NameResolver(NativeApi2.Native.GetProcAddress);
        }
        if (ContextRegistrar.IsWindows())
        {
            return new Factories.NameResolver(WglInterop.GetProcAddress);
        }
        if (ContextRegistrar.IsLinux())
        {
            return new Factories.NameResolver(GlxInterop.glXGetProcAddress);
        }
        if (ContextRegistrar.IsMacOS())
        {
            return new Factories.NameResolver(LibraryLoader.GetProcAddress);
        }
        return new Factories.NameResolver(GetNoAddress);
    }

    private static IntPtr GetNoAddress(string name)
    {
        return IntPtr.Zero;
    }

    public static INativeHandleHolder CreateSession(IntPtr handle, int index, IntPtr display, IntPtr window, IntPtr context)
    {
        NativeSession session = new NativeSession();
        session.SetHandle(handle);
        session.SetIndex(index);
        session.SetDisplay(display);
        session.SetWindow(window);
        session.SetContext(context);
        return session;
    }

    public static INativeHandleHolder CreateHandle(IntPtr handle)
    {
        return new NativeHandleHolder(handle, null);
    }

    /// <summary>
    /// Behaves like CreateWithCallbacks with both callbacks null.
    /// </summary>
    public static INativeHandleHolder CreateWithOptions(IntPtr handle, bool shared, bool direct)
    {
        return CreateWithCallbacks(handle, shared, direct, null, null);
    }

    public static INativeHandleHolder CreateWithCallbacks(IntPtr handle, bool shared, bool direct, CountProvider first, CountProvider second)
    {
        return new OptionsHandle(handle, shared, direct, first, second);
    }

    public static INativeHandleHolder CreateWrapper(IntPtr handle)
    {
        return new IHandleHost(handle);
    }

    public static INativeHandleHolder CreateWrapperWithOffset(IntPtr handle, IntPtr offset)
    {
        return new IHandleHost(handle, offset);
    }

    public static INativeHandleHolder CreateEmpty()
    {
        return new EmptyHandle();
    }

    public static INativeHandleHolder CreateNode(IntPtr handle)
    {
        return new NativeWindowHandle2(handle, null);
    }

    public static ISurfaceHost WrapResult(INativeHandleHolder holder)
    {
        return new SessionWrapper(holder);
    }

    /// <summary>
    /// Copies the settings out of info and relaxes one of them through TryAdvanceState. info is
    /// then replaced with a new AssemblyInfo built from the results and a null first argument,
    /// whether or not anything changed.
    /// </summary>
    internal static bool TryAdvance(ref AssemblyInfo info)
    {
        ColorChannels color = info.GetColor();
        int depth = info.GetDepth();
        int stencil = info.GetStencil();
        int samples = info.GetSamples();
        ColorChannels accumulator = info.GetAccumulator();
        int buffers = info.GetBuffers();
        bool stereo = info.GetStereo();
        bool result = TryAdvanceState(ref color, ref depth, ref stencil, ref samples, ref accumulator, ref buffers, ref stereo);
        info = new AssemblyInfo(null, color, depth, stencil, samples, accumulator, buffers, stereo);
        return result;
    }

    /// <summary>
    /// Each call changes at most one setting, in a fixed order: accumulator to 0, buffers above 2
    /// down to 2, samples down by one, stereo off, stencil to 0, depth to 0, color to the value 24,
    /// then buffers to 0. It returns true after a change and false once every setting is final, so
    /// calling it in a loop always ends.
    /// </summary>
    internal static bool TryAdvanceState(ref ColorChannels color, ref int depth, ref int stencil, ref int samples, ref ColorChannels accumulator, ref int buffers,
        ref bool stereo)
    {
        if (accumulator != 0)
        {
            accumulator = 0;
            return true;
        }
        // Buffers are capped at 2 early and set to 0 only as the last step. For example, buffers 3
        // becomes 2 here and reaches 0 only after every other setting is final.
        if (buffers > 2)
        {
            buffers = 2;
            return true;
        }
        // Samples fall by one per call, so samples 4 takes four calls before stereo is considered.
        // Math.Max keeps the result at 0 or above.
        if (samples > 0)
        {
            samples = Math.Max(samples - 1, 0);
            return true;
        }
        if (stereo)
        {
            stereo = false;
            return true;
        }
        if (stencil != 0)
        {
            stencil = 0;
            return true;
        }
        if (depth != 0)
        {
            depth = 0;
            return true;
        }
        if (color != (ColorChannels)24)
        {
            color = (ColorChannels)24;
            return true;
        }
        if (buffers != 0)
        {
            buffers = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The target type's static Create method is bound to this signature: a field name and field
    /// type go in, and the delegate to store comes out.
    /// </summary>
    private delegate Delegate DelegateFactory(string name, Type type);
}
