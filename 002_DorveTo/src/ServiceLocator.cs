/*
 * Chooses platform-specific IBuilderFactory implementations at construction and keeps them in
 * three static slots: primary, secondary and tertiary. Each factory method of the instance
 * forwards to whatever the primary slot holds at call time. The constructor fills primary from
 * platform checks, falling back to UnavailableProvider. It then fills secondary and tertiary
 * depending on native-API use and EGL availability, and promotes secondary into primary when only
 * secondary is usable. Because the slots are static, constructing another instance replaces the
 * providers that every instance and the static getters see.
 */
using System;

internal sealed class ServiceLocator : IBuilderFactory, IDisposable
{
    /// <summary>
    /// Shared by all instances. They hold null until a constructor assigns them.
    /// </summary>
    private static IBuilderFactory primaryProvider;
    private static IBuilderFactory secondaryProvider;
    private static IBuilderFactory tertiaryProvider;

    public ServiceLocator()
    {
        // The first matching check wins, so native-API use overrides the operating-system checks.
        // For example, on Windows with the native API in use, primary becomes a
        // DefaultSessionFactory, not a NativeModuleFactory.
        if (ContextRegistrar.UsesNativeApi())
            SetPrimaryProvider(new DefaultSessionFactory());
        else if (ContextRegistrar.IsWindows())
            SetPrimaryProvider(new NativeModuleFactory());
        else if (ContextRegistrar.IsMacOS())
            SetPrimaryProvider(new ProviderFactory());
        else if (ContextRegistrar.IsLinux())
            SetPrimaryProvider(new EmbeddedSurveyProvider());
        else if (ContextRegistrar.IsNativePlatform())
            SetPrimaryProvider(new NativeLibraryLoader2());
        // If no check matched, the slot keeps its earlier value. On first construction that is
        // null, so it becomes an UnavailableProvider and its overridden calls throw
        // PlatformNotSupportedException instead of failing on null.
        if (GetPrimaryProvider() == null)
            SetPrimaryProvider(new UnavailableProvider());

        // In the native-API branch, secondary is the same object as primary, and the tertiary slot
        // is not assigned here, so it keeps its earlier value.
        if (ContextRegistrar.UsesNativeApi())
            SetSecondaryProvider(GetPrimaryProvider());
        else if (EglNative.IsEglAvailable())
        {
            if (ContextRegistrar.IsNativePlatform())
                SetSecondaryProvider(GetPrimaryProvider());
            else if (ContextRegistrar.IsLinux())
                SetSecondaryProvider(new DesktopFallbackProvider());
            else if (ContextRegistrar.IsWindows())
                SetSecondaryProvider(new MobileFallbackProvider());
            else if (ContextRegistrar.IsMacOS())
                SetSecondaryProvider(new NotImplementedSurveyVisitor());
            else
                SetSecondaryProvider(new UnavailableProvider());
            // Runs only after the inner branch has settled secondary, because tertiary wraps that
            // provider.
            SetTertiaryProvider(new ForwardingShapeFactory(GetSecondaryProvider()));
        }
        else
        {
            SetSecondaryProvider(new UnavailableProvider());
            // Without EGL, secondary and tertiary hold the same UnavailableProvider instance.
            SetTertiaryProvider(GetSecondaryProvider());
        }

        // After promotion, primary and secondary are the same object. The Dispose path checks for
        // this so it does not dispose that object twice.
        if (GetPrimaryProvider() is UnavailableProvider && !(GetSecondaryProvider() is UnavailableProvider))
            SetPrimaryProvider(GetSecondaryProvider());
    }

    public static IBuilderFactory GetPrimaryProvider()
    {
        return primaryProvider;
    }

    private static void SetPrimaryProvider(IBuilderFactory provider)
    {
        primaryProvider = provider;
    }

    public static IBuilderFactory GetSecondaryProvider()
    {
        return secondaryProvider;
    }

    private static void SetSecondaryProvider(IBuilderFactory provider)
    {
        secondaryProvider = provider;
    }

    public static IBuilderFactory GetTertiaryProvider()
    {
        return tertiaryProvider;
    }

    private static void SetTertiaryProvider(IBuilderFactory provider)
    {
        tertiaryProvider = provider;
    }

    /// <summary>
    /// Reads the static primary slot on each call, so the target can change if another
    /// ServiceLocator is constructed later.
    /// </summary>
    public IWindowHost CreateBuilder(int left, int top, int width, int height, string name, AssemblyInfo assemblyInfo, CreateFlags flags, ScreenCell cell)
        => GetPrimaryProvider().CreateBuilder(left, top, width, height, name, assemblyInfo, flags, cell);

    public ICoordinateConverter GetCoordinateConverter()
        => GetPrimaryProvider().GetCoordinateConverter();

    public IBinding Bind(AssemblyInfo assemblyInfo, INativeHandleHolder handleHolder, IBinding binding, bool enabled, int first, int second, CommandOptions options)
        => GetPrimaryProvider().Bind(assemblyInfo, handleHolder, binding, enabled, first, second, options);

    public IBinding BindAlt(NativeHandle4 handle, INativeHandleHolder handleHolder, IBinding binding, bool enabled, int first, int second, CommandOptions options)
        => GetPrimaryProvider().BindAlt(handle, handleHolder, binding, enabled, first, second, options);

    public Factories.ObservationSet GetWriter()
        => GetPrimaryProvider().GetWriter();

    public IReader GetReader()
        => GetPrimaryProvider().GetReader();

    public IPointSource GetPointSource()
        => GetPrimaryProvider().GetPointSource();

    public ILookupTable GetContext()
        => GetPrimaryProvider().GetContext();

    public IIndexedLookup GetSession()
        => GetPrimaryProvider().GetSession();

    public void Dispose5(IDisposable disposable)
        => GetPrimaryProvider().Dispose5(disposable);

    /// <summary>
    /// Per-instance flag, while the providers it releases are static and shared.
    /// </summary>
    private bool disposed;

    private void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                GetPrimaryProvider().Dispose();
                // Skipped when both slots refer to one object, as after the native-API branch or
                // after promotion. Otherwise that provider would be disposed twice.
                if (GetSecondaryProvider() != GetPrimaryProvider())
                    GetSecondaryProvider().Dispose();
            }
            // Indicate that the instance has been disposed.
            disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose( /* disposing: */ true);
        // Tells the runtime not to run a finalizer for this object once it has been disposed.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Provider used when no platform implementation fits. Each of its overridden members throws
    /// PlatformNotSupportedException.
    /// </summary>
    private sealed class UnavailableProvider : FallbackServiceBase
    {
        /// <summary>
        /// Resolved once, when the type is first initialized, and shared by all of its throwing
        /// members.
        /// </summary>
        private static readonly string NotSupportedMessage = StringResolver.ResolveString(-1973082002);

        public override IWindowHost CreateBuilder(int left, int top, int width, int height, string name,
            AssemblyInfo assemblyInfo, CreateFlags flags, ScreenCell cell)
            => throw new PlatformNotSupportedException(NotSupportedMessage);

        public override ICoordinateConverter GetCoordinateConverter()
            => throw new PlatformNotSupportedException(NotSupportedMessage);

        public override IBinding Bind(AssemblyInfo assemblyInfo, INativeHandleHolder handleHolder,
            IBinding binding, bool enabled, int first, int second, CommandOptions options)
            => throw new PlatformNotSupportedException(NotSupportedMessage);

        public override IBinding BindAlt(NativeHandle4 handle, INativeHandleHolder handleHolder,
            IBinding binding, bool enabled, int first, int second, CommandOptions options)
            => throw new PlatformNotSupportedException(NotSupportedMessage);

        public override Factories.ObservationSet GetWriter()
            => throw new PlatformNotSupportedException(NotSupportedMessage);

        public override IReader GetReader()
            => throw new PlatformNotSupportedException(NotSupportedMessage);

        public override IPointSource GetPointSource()
            => throw new PlatformNotSupportedException(NotSupportedMessage);

        public override IIndexedLookup GetSession()
            => throw new PlatformNotSupportedException(NotSupportedMessage);
    }
}
