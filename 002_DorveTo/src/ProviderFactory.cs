using System;

internal class ProviderFactory : FallbackServiceBase
{
    internal static bool IsReady;

    private readonly ISessionScope _scope;

    public ProviderFactory()
    {
        PlatformCheck.Initialize();
        _scope = new HidInputManager();
    }

    public override IWindowHost CreateBuilder(int x, int y, int width, int height, string title, AssemblyInfo info, CreateFlags flags, ScreenCell cell)
    {
        return new Session(x, y, width, height, title, info, flags, cell);
    }

    public override ICoordinateConverter GetCoordinateConverter()
    {
        return new WindowMatchCache();
    }

    public override IBinding Bind(AssemblyInfo info, INativeHandleHolder holder, IBinding parent, bool flag, int width, int height, CommandOptions options)
    {
        return new SafeNativeHandle(info, holder, parent, width, height);
    }

    public override IBinding BindAlt(NativeHandle4 handle, INativeHandleHolder holder, IBinding parent, bool flag, int width, int height, CommandOptions options)
    {
        return new SafeNativeHandle(handle, holder, parent, width, height);
    }

    public override Factories.ObservationSet GetWriter()
    {
        Factories.ObservationSet provider = ServiceHolder.CachedProvider;
        if (provider == null)
        {
            provider = new Factories.ObservationSet(ServiceHolder.Instance.CreateSource);
            ServiceHolder.CachedProvider = provider;
        }
        return provider;
    }

    public override IReader GetReader()
    {
        return _scope.GetRepository();
    }

    public override IPointSource GetPointSource()
    {
        return _scope.GetCatalog();
    }

    public override IIndexedLookup GetSession()
    {
        return _scope.GetConfig();
    }

    public override ILookupTable GetContext()
    {
        return new ChannelStateBuilder();
    }

    protected override void Dispose(bool disposing)
    {
        if (!IsDisposed)
        {
            if (disposing)
            {
                _scope.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    [Serializable]
    private sealed class ServiceHolder
    {
        public static Factories.ObservationSet CachedProvider;

        public static readonly ServiceHolder Instance = new ServiceHolder();

        internal NativeHandle4 CreateSource()
        {
            return new NativeHandle4(SafeNativeHandle.GetOpenDisplayAddress());
        }
    }
}
