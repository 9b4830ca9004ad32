using System;

internal class ProviderFactory : FallbackServiceBase
{
    internal static bool IsReady;

    private readonly ISessionScope _scope;

    public ProviderFactory()
    {
        PlatformCheck.aanm();
        _scope = new HidInputManager();
    }

    public override IWindowHost CreateSession(int x, int y, int width, int height, string title, AssemblyInfo info, CreateFlags flags, ScreenCell cell)
    {
        return new Session(x, y, width, height, title, info, flags, cell);
    }

    public override ICoordinateConverter __ne354ec2bbef333c66e322ae6()
    {
        return new WindowMatchCache();
    }

    public override IBinding CreateBinding(AssemblyInfo info, INativeHandleHolder holder, IBinding parent, bool flag, int width, int height, CommandOptions options)
    {
        return new SafeNativeHandle(info, holder, parent, width, height);
    }

    public override IBinding CreateBinding(NativeHandle4 handle, INativeHandleHolder holder, IBinding parent, bool flag, int width, int height, CommandOptions options)
    {
        return new SafeNativeHandle(handle, holder, parent, width, height);
    }

    public override Factories.ObservationSet GetSharedProvider()
    {
        Factories.ObservationSet provider = ServiceHolder.CachedProvider;
        if (provider == null)
        {
            provider = new Factories.ObservationSet(ServiceHolder.Instance.CreateSource);
            ServiceHolder.CachedProvider = provider;
        }
        return provider;
    }

    public override IReader GetPrimaryReader()
    {
        return _scope.GetRepository();
    }

    public override IPointSource __nae8aa3b9ab6edef9b1372a93()
    {
        return _scope.GetCatalog();
    }

    public override IIndexedLookup GetWriter()
    {
        return _scope.GetConfig();
    }

    public override ILookupTable CreateTransaction()
    {
        return new ChannelStateBuilder();
    }

    protected override void ReleaseResources(bool disposing)
    {
        if (!btwt)
        {
            if (disposing)
            {
                _scope.Dispose();
            }
            base.ReleaseResources(disposing);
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
